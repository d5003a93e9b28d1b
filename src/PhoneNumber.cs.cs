/*
 * Holds the contact fields copied out of the phone's contact objects: phone numbers, email
 * addresses and company details with readable kind labels. It also holds ContactEx, which adds the
 * tree path, signature and array index used by the contacts tree. Each Copy method pulls values
 * from a platform object, and kind labels are computed on read from the stored integer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.UserData;


namespace ZalvaNor
{
    public class PhoneNumberEx
    {
        public string _PhoneNumber = "";
        /// <summary>
        /// Integer value of the platform's phone kind, compared with the constants below; Kind
        /// turns it into a label.
        /// </summary>
        public int _Kind = 0;
        public const int Mobile = 0;
        public const int Company = 3;
        public const int Home = 1;
        public const int HomeFax = 5;
        public const int Work = 2;
        public const int WorkFax = 6;
        public const int Pager = 4;
        public string PhoneNumber { get { return _PhoneNumber; } set { _PhoneNumber = value; } }
        public string Kind { get { return getKind(); } }

        public void Copy(ContactPhoneNumber cnt)
        {
            _Kind = (int)cnt.Kind;
            PhoneNumber = cnt.PhoneNumber;
        }

        /// <summary>
        /// Both fax kinds share the label "(Fax)", and any value without a constant gives an empty
        /// string.
        /// </summary>
        public string getKind()
        {
            return
                (_Kind == Mobile)
                ? "(Mobile)"
                : (_Kind == Company)
                    ? "(Company)"
                    : (_Kind == Home)
                        ? "(Home)"
                        : (_Kind == Work)
                            ? "(Work)"
                            : (_Kind == HomeFax)
                                ? "(Fax)"
                                : (_Kind == WorkFax)
                                    ? "(Fax)"
                                    : (_Kind == Pager)
                                    ? "(Pager)"
                                    : "";
        }
    }

    public class EmailEx
    {
        public string _Email = "";
        public int _Kind = 0;
        public const int Personal = 0;
        public const int Work = 1;
        public const int Other = 2;
        public string Kind { get { return getKind(); } }
        public string Email { get { return _Email; } set { _Email = value; } }

        public void Copy(ContactEmailAddress cnt)
        {
            _Kind = (int)cnt.Kind;
            _Email = cnt.EmailAddress;
        }

        /// <summary>
        /// Only Personal and Work get labels; Other and unknown kinds give an empty string.
        /// </summary>
        public string getKind()
        {
            return
                (_Kind == Personal)
                ? "(Personal)"
                : (_Kind == Work)
                    ? "(Work)"
                    : "";
        }
    }
    public class CompanyEx
    {
        public string _Name = "";
        public string _JobTitle = "";
        public string Name { get { return _Name; } set { _Name = value; } }
        public string JobTitle { get { return _JobTitle; } set { _JobTitle = value; } }
        public void Copy(ContactCompanyInformation cnt)
        {
            _Name = cnt.CompanyName;
            _JobTitle = cnt.JobTitle;
        }
    }

    /// <summary>
    /// ContactsTree files one instance per signature entry of a contact in the tree and keeps a
    /// base instance with Path 0 in its all-contacts array.
    /// </summary>
    public class ContactEx
    {
        public string _DisplayName = "";

        /// <summary>
        /// Index into ContactsTree.m_AllContactsArray, or -1 when none is given.
        /// </summary>
        public int arrayIdx = -1;
        /// <summary>
        /// Signature number under which this copy is filed in the tree, read digit by digit from
        /// the lowest place.
        /// </summary>
        public int Path;
        public int[] Signature;
        public bool isTransliteral = false;
        public bool isPhone = false;

        public string DisplayName { get { return _DisplayName; } set { _DisplayName = value; } }

        public ContactEx()
        {
            DisplayName = "";
        }

        public ContactEx(Contact cnt)
        {
            Copy(cnt);
        }

        public ContactEx(Contact cnt, int[] sign, int path, int idx)
        {
            Copy(cnt);
            Signature = sign;
            Path = path;
            arrayIdx = idx;
        }

        public ContactEx(ContactEx cnt, int[] sign, int path, int idx)
        {
            Copy(cnt);
            Signature = sign;
            Path = path;
            arrayIdx = idx;
        }

        /// <summary>
        /// Shares the Signature array with cnt rather than cloning it; arrayIdx is not copied, so
        /// the constructors set it.
        /// </summary>
        public void Copy(ContactEx cnt)
        {
            DisplayName = cnt.DisplayName;
            isPhone = cnt.isPhone;
            Path = cnt.Path;
            Signature = cnt.Signature;
            isTransliteral = cnt.isTransliteral;
        }

        /// <summary>
        /// isTransliteral keeps its default of false, and Path and Signature are left for the
        /// caller to set.
        /// </summary>
        public void Copy(Contact cnt)
        {
            DisplayName = cnt.DisplayName;
            isPhone = (cnt.PhoneNumbers.Count() > 0);

        }
    }
}

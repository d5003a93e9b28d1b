using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

namespace ZalvaNor
{
    /// <summary>
    /// Keeps the contacts index in isolated storage: a header line, then a line for each entry of
    /// the all-contacts array (isPhone, isTransliteral, its codes, its name; an empty line for a
    /// null entry). Loading builds the tree again from those codes, in the same order as
    /// ContactsTree.AddContact did, so the tree comes back the same.
    /// </summary>
    public class ContactsSerializer
    {
        const string header = "contacts index 1";
        string m_FileName;

        public ContactsSerializer(string fileName)
        {
            m_FileName = fileName;
        }

        public void SaveTree(ContactsTreeNode root, ContactEx[] allContacts)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.CreateFile(m_FileName)))
            {
                writer.WriteLine(header);
                foreach (ContactEx cnt in allContacts)
                {
                    writer.WriteLine(cnt == null ? "" : cnt.isPhone + "\t" + cnt.isTransliteral + "\t" + string.Join(",", cnt.Signature) + "\t" + cnt.DisplayName);
                }
            }
        }

        /// <summary>
        /// False when there is no file or it can't be read; the tree is left as it was.
        /// </summary>
        public bool LoadTree(ContactsTree tree)
        {
            try
            {
                List<string> lines = ReadLines(m_FileName);
                if (lines == null || lines.Count == 0 || lines[0] != header) return false;
                ContactsTreeNode root = new ContactsTreeNode();
                ContactEx[] allContacts = new ContactEx[lines.Count - 1];
                for (int idx = 0; idx < allContacts.Length; idx++)
                {
                    string[] fields = lines[idx + 1].Split(new[] { '\t' }, 4);
                    if (fields.Length == 1 && fields[0].Length == 0) continue;
                    ContactEx cnt = new ContactEx();
                    cnt.isPhone = bool.Parse(fields[0]);
                    cnt.isTransliteral = bool.Parse(fields[1]);
                    cnt.Signature = fields[2].Length == 0 ? new int[0] : fields[2].Split(',').Select(int.Parse).ToArray();
                    cnt.DisplayName = fields[3];
                    cnt.arrayIdx = idx;
                    foreach (int code in cnt.Signature)
                    {
                        root.AddNode(new ContactEx(cnt, cnt.Signature, code, idx), code);
                    }
                    allContacts[idx] = cnt;
                }
                tree.SetRootNode(root, allContacts);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The lines of a file in isolated storage, null when there is no such file.
        /// </summary>
        public static List<string> ReadLines(string fileName)
        {
            List<string> lines = new List<string>();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(fileName)) return null;
                using (StreamReader reader = new StreamReader(store.OpenFile(fileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null) lines.Add(line);
                }
            }
            return lines;
        }
    }
}

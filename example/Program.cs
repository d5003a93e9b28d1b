// The example host: it does the phone's part for the dialer in src/. It fills the address book from
// a text file, starts App on its main page, then reads a user's touches as commands, one a line,
// and after each prints what the phone did and the page.
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone;
using Microsoft.Phone.UserData;

namespace ZalvaNor.Example
{
    public static class Host
    {
        const string Help = "commands: tap X | hold X MS | select TEXT | type BOX [TEXT] | bar TEXT | back | deactivate | activate | wait MS\n"
            + "X is an element's name (Name#2 for the second), or the text it shows";

        public static void Main(string[] args)
        {
            Console.WriteLine(Start(File.ReadAllLines(args.Length > 0 ? args[0] : "example/addressbook.txt")));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                try
                {
                    Console.WriteLine(Do(line));
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine(e.Message + "\n" + Help);
                }
            }
        }

        /// <summary>
        /// Closes an app started before, fills the address book and starts the app. A book line is
        /// "Name; Kind number; ...; e-mail", Kind one of Mobile, Home, Work, Company, Pager, HomeFax, WorkFax.
        /// </summary>
        public static string Start(string[] addressBook)
        {
            PhoneHost.Close();
            PhoneHost.Describe();
            lock (PhoneHost.AddressBook)
            {
                PhoneHost.AddressBook.Clear();
                foreach (string line in addressBook.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
                {
                    string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
                    PhoneHost.AddressBook.Add(new Contact
                    {
                        DisplayName = fields[0],
                        PhoneNumbers = fields.Skip(1).Where(f => !f.Contains('@')).Select(f => new ContactPhoneNumber
                        {
                            Kind = Enum.Parse<PhoneNumberKind>(f.Split(' ')[0]),
                            PhoneNumber = f.Substring(f.IndexOf(' ') + 1),
                        }).ToList(),
                        EmailAddresses = fields.Skip(1).Where(f => f.Contains('@')).Select(f => new ContactEmailAddress { EmailAddress = f }).ToList(),
                    });
                }
            }
            new App();
            PhoneHost.Launch();
            return PhoneHost.Describe();
        }

        /// <summary>Carries out one command and returns what the phone did and the page.</summary>
        public static string Do(string command)
        {
            string[] words = command.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            int space = arg.LastIndexOf(' ');
            switch (words[0])
            {
                case "tap": PhoneHost.Tap(PhoneHost.Find(arg)); break;
                case "hold": PhoneHost.Hold(PhoneHost.Find(arg.Substring(0, space)), int.Parse(arg.Substring(space + 1))); break;
                case "select": PhoneHost.Select(arg); break;
                case "type": PhoneHost.Type((TextBox)PhoneHost.Find(arg.Split(' ')[0]), arg.Substring(arg.Contains(' ') ? arg.IndexOf(' ') + 1 : arg.Length)); break;
                case "bar": PhoneHost.ClickBar(arg); break;
                case "back": PhoneHost.Back(); break;
                case "deactivate": PhoneHost.Deactivate(); break;
                case "activate": PhoneHost.Activate(); break;
                case "wait": PhoneHost.Run(int.Parse(arg)); PhoneHost.Settle(); break;
                default: throw new ArgumentException("Unknown command " + words[0]);
            }
            return PhoneHost.Describe();
        }
    }
}

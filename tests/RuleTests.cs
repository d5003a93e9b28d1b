/*
 * Checks the rules the jobs rest on: the keypad codes of names, the search of the contact tree,
 * the formatting of typed text, and how settings and the index are saved and read back. Codes and
 * Search build signatures and small trees straight from the library classes. ReadSettingsAgain and
 * Write force a fresh read of stored files, including damaged ones.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Phone;
using Xunit;
using ZalvaNor;

namespace Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests : PhoneTest
    {
        /// <summary>
        /// GenSignature fills the array through its ref argument, starting from null.
        /// </summary>
        static int[] Codes(string name, bool isRussian = true)
        {
            int[] sig = null;
            new Signature(isRussian).GenSignature(ref sig, name);
            return sig;
        }

        [Fact]
        public void SignatureGivesOneCodeAWordByTheKeypad()
        {
            // Each letter becomes its keypad digit, with the first letter lowest: "Jo" gives J=5
            // and o=6, so 65. "John Doe" gives 6465 and 363.
            Assert.Equal(new[] { 65 }, Codes("Jo"));
            Assert.Equal(new[] { 6465, 363 }, Codes("John Doe"));
            // Words with the same code give only one entry.
            Assert.Equal(new[] { 2662 }, Codes("Anna anna"));
            // Only the first nine letters are coded: a,b,c=2, d,e,f=3, g,h,i=4 give 444333222, and
            // the rest are dropped.
            Assert.Equal(new[] { 444333222 }, Codes("Abcdefghijkl"));
            // The apostrophe, hyphen and space split words, and digits are skipped: "2nd" keeps
            // only n=6 and d=3, so 36.
            Assert.Equal(new[] { 6, 5436, 48467, 36 }, Codes("O'Neil-Smith 2nd"));
            // Words without letters give no code.
            Assert.Empty(Codes("+7 (495)"));
        }

        [Fact]
        public void SignatureCodesCyrillicByTheRussianKeypadAndTransliterates()
        {
            // With the Russian flag set, Cyrillic letters take Russian keypad digits; "Иван" gives
            // 5224.
            Assert.Equal(new[] { 5224, 2443 }, Codes("Иван Ёлка"));
            // Without the Russian flag, Cyrillic words give no code.
            Assert.Equal(new[] { 363 }, Codes("Иван Doe", false));
            AppSettings.getSettings().isTransliteration = true;
            // With transliteration on, "Иван" also gives the code of "Ivan": I=4, v=8, a=2, n=6,
            // so 6284.
            Assert.Equal(new[] { 5224, 6284, 363 }, Codes("Иван Doe"));
            // "Щ" becomes the five letters "Shch", so "Щи" gives 44247 next to its Russian code
            // 48.
            Assert.Equal(new[] { 48, 44247 }, Codes("Щи"));
        }

        static string[] Search(int pattern, params string[] names)
        {
            ContactsTree tree = ContactsTree.GetGlobalTree();
            ContactsTreeNode root = new ContactsTreeNode();
            // Each contact is added with its index in the list, so two contacts with the same name
            // stay separate entries.
            for (int i = 0; i < names.Length; i++) tree.AddContact(Person(names[i], "1"), root, i);
            // The tree's current pattern has to be set to the searched pattern; otherwise the
            // search finds nothing.
            tree.SetCurrentSearchPattern(pattern);
            LinkedList<ContactEx> found = new LinkedList<ContactEx>();
            root.SearchNodes(found, pattern);
            return found.Select(c => c.DisplayName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void TreeFindsAPrefixOfAnyWordEachContactOnce()
        {
            // Pattern 67 is "Sm", the start of the second word; 63 is "Do".
            Assert.Equal(new[] { "Anna Smith" }, Search(67, "Anna Smith", "John Doe"));
            Assert.Equal(new[] { "John Doe" }, Search(63, "Anna Smith", "John Doe"));
            // Both words start with "An" (62), yet the contact is listed once.
            Assert.Equal(new[] { "Anna Anderson" }, Search(62, "Anna Anderson", "John Doe"));
            Assert.Equal(new[] { "Jo", "Joe", "John", "Jon", "Jonas" }, Search(65, "Jo", "Joe", "John", "Jon", "Jonas", "Kim"));
            // 665 is "Jon"; "John" codes as J,o,h = 465 and does not match. 72665 is the whole of
            // "Jonas", while "Jonathan" starts with 82665.
            Assert.Equal(new[] { "Jon", "Jonas" }, Search(665, "Jo", "Joe", "John", "Jon", "Jonas"));
            Assert.Equal(new[] { "Jonas" }, Search(72665, "Jon", "Jonas", "Jonathan"));
        }

        [Fact]
        public void TreeListsContactsWithOneCodeAndNothingForZeroOneOrAStalePattern()
        {
            Assert.Equal(new[] { "Anna Smith", "Anna Smith" }, Search(62, "Anna Smith", "Anna Smith"));
            // "Book" and "Cook" both give 5662; "Coop" ends in p=7 and gives 7662.
            Assert.Equal(new[] { "Book", "Cook" }, Search(5662, "Book", "Cook", "Coop"));
            // Keys 1 and 0 carry no letters, so a pattern that holds either digit matches nothing.
            Assert.Empty(Search(15, "Jo", "Joe"));
            Assert.Empty(Search(105, "Jo", "Joe"));

            ContactsTree tree = ContactsTree.GetGlobalTree();
            ContactsTreeNode root = new ContactsTreeNode();
            tree.AddContact(Person("John", "1"), root);
            tree.SetCurrentSearchPattern(99);
            // The tree's current pattern is 99, so a search for 65 returns zero even though "John"
            // matches.
            Assert.Equal(0, root.SearchNodes(new LinkedList<ContactEx>(), 65));
        }

        [Fact]
        public void TypedTextIsFormattedAsAPhoneNumber()
        {
            // Without the plus option, the double zero is kept as a prefix and the next three
            // digits go in brackets.
            Assert.Equal("0044(123)456-7", Type("00441234567"));
            Assert.Equal("0(441)234-567", Type("0441234567"));
            AppSettings.getSettings().isFirstZeroPlus = true;
            Assert.Equal("+7(495)123-45-67", Type("+74951234567"));
            Assert.Equal("+38(044)123-45-67", Type("+380441234567"));
            Assert.Equal("123-45-67", Type("1234567"));
            Assert.Equal("+7", Type("+7"));
            Assert.Equal("+4", Type("+4"));
            Assert.Equal("+", Type("+"));
            // Without Russian support, an 8 is not taken as a trunk prefix and the digits are
            // grouped in pairs; with it, 8 is followed by a bracketed area code.
            Assert.Equal("849-51-23-45-67", Type("84951234567"));
            Assert.Equal("810-37-12-345", Type("8103712345"));
            AppSettings.getSettings().isRussiaSupported = true;
            Assert.Equal("8(495)123-45-67", Type("84951234567"));
            Assert.Equal("81037(123)45", Type("8103712345"));
        }

        [Fact]
        public void TypeButtonKeepsTheSearchPatternThroughDeletesAndLimits()
        {
            // A lone delete on empty text shows the placeholder.
            Assert.Equal("Type a number or a name", Type("<"));
            Assert.Equal("56", Type("56"));
            Assert.Equal(new[] { "- John Doe", "- Jonas Kowalski" }, Items(PhoneHost.Describe()));
            Assert.Equal("563", Type("563"));
            Assert.Contains("<DialImage>", PhoneHost.Describe());
            // Deleting the third digit brings back the list for 65.
            Type("563<");
            Assert.Equal(new[] { "- John Doe", "- Jonas Kowalski" }, Items(PhoneHost.Describe()));
            AppSettings.getSettings().isFirstZeroPlus = true;
            Assert.Equal("+", Type("+"));
            // With the option on, the zero key gives a plain 0 when it is not the first key.
            Assert.Equal("50", Type("5+"));
            // The fourteenth digit is dropped, so only thirteen digits are formatted.
            Assert.Equal("123-45-67-89-01-23", Type("12345678901234"));
        }

        static AppSettings ReadSettingsAgain()
        {
            // Clearing the private static field through reflection makes getSettings read the
            // settings file again rather than return the cached object.
            typeof(AppSettings).GetField("m_Settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return AppSettings.getSettings();
        }

        static void Write(string file, string text)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.CreateFile(file)))
                writer.Write(text);
        }

        [Fact]
        public void SettingsAreSavedAndReadBackOrDefaultWhenDamaged()
        {
            AppSettings s = AppSettings.getSettings();
            s.isAutoRefresh = false;
            s.isPrefixes = true;
            s.frequentPrefixes.AddLast("+7 495");
            s.frequentPrefixes.AddLast("");
            s.Save();
            AppSettings read = ReadSettingsAgain();
            // The saved values come back in the order default mobile, auto refresh, first zero
            // plus, Russia, transliteration, prefixes, vibrate; the empty prefix is kept too.
            Assert.Equal(new[] { true, false, false, false, false, true, false },
                new[] { read.isDefaultMobile, read.isAutoRefresh, read.isFirstZeroPlus, read.isRussiaSupported, read.isTransliteration, read.isPrefixes, read.isVibrate });
            Assert.Equal(new[] { "+7 495", "" }, read.frequentPrefixes);

            // A file whose values cannot be read gives the default settings and no prefixes.
            Write("settings.dat", "True\nmaybe\n");
            read = ReadSettingsAgain();
            Assert.True(read.isDefaultMobile && read.isAutoRefresh && !read.isPrefixes);
            Assert.Empty(read.frequentPrefixes);
        }

        [Fact]
        public void IndexKeepsContactsLeftOutAndIsRebuiltFromADamagedFile()
        {
            AppSettings.getSettings().isAutoRefresh = false;
            ContactsTree loaded = new ContactsTree();
            PhoneHost.Settle();
            // The loaded array has one slot fewer than the sample book has lines, and its last
            // slot is null.
            Assert.Equal(Book.Length - 1, loaded.m_AllContactsArray.Length);
            Assert.Null(loaded.m_AllContactsArray.Last());
            Assert.Equal("Lena Ford", loaded.m_AllContactsArray[5].DisplayName);

            ContactsSerializer serializer = new ContactsSerializer(ContactsTree.fileName);
            Write(ContactsTree.fileName, "contacts index 1\nTrue\tFalse\t65,x\tJo\n");
            // A bad number in a code field, and text with an unknown header, both make LoadTree
            // fail.
            Assert.False(serializer.LoadTree(loaded));
            Write(ContactsTree.fileName, "something else");
            Assert.False(serializer.LoadTree(loaded));
            PhoneHost.AddressBook.Add(Person("Xavier Young", "123"));
            // After the damaged file, a new tree reads the address book again, including the added
            // contact, and writes an index that LoadTree then accepts.
            ContactsTree rebuilt = new ContactsTree();
            PhoneHost.Settle();
            Assert.True(rebuilt.isTreeInitiated());
            Assert.Equal("Xavier Young", rebuilt.m_AllContactsArray.Last().DisplayName);
            Assert.True(serializer.LoadTree(loaded));
        }
    }
}

/*
 * Drives the app through the example host with text commands such as "tap 5", "bar settings" or
 * "back", and checks the page text that each command returns. The PhoneTest constructor has
 * already started the main page with default settings and a freshly built index, so each test
 * changes settings afterwards and calls Rebuild where the index must follow them. Items picks the
 * top-level list entries out of a page, PhoneHost.Describe reads the current page without sending
 * a command, and PhoneHost.Settle lets queued dispatcher work finish before a check.
 */
using System;
using System.Linq;
using Microsoft.Phone;
using Xunit;
using ZalvaNor;

namespace Tests
{
    /// <summary>One test a job of the app, driven as a user drives it through the example host.</summary>
    public class JobTests : PhoneTest
    {
        [Fact]
        public void StartShowsKeypadTypedTextAppBarAndAdAndLoadsTheIndex()
        {
            // The start page lists the keypad top to bottom: the placeholder text, then the delete
            // button, then keys with their letters.
            Assert.Contains("== MainPage\nType a number or a name\n(del)\n[1]\n[2 abc]", StartPage);
            Assert.Contains("[9 wxyz]\n(ad)\napp bar: settings | zero | about\n"
                + "menu: copy number | rate and review | send feedback | purchase full version", StartPage);
            // The constructor's Rebuild has run, so the global index must report itself ready
            // before any key is pressed.
            Assert.True(ContactsTree.GetGlobalTree().isTreeInitiated());
        }

        [Fact]
        public void KeypadDigitsListEachMatchingContactOnce()
        {
            new myButton(); // a new keypad button keeps vibration off, as set
            // Digits combine with the first typed digit lowest, so typing 5 then 6 searches for
            // pattern 65, that is "J" then "o" on the keypad.
            string page = Do("tap 5", "tap 6");
            Assert.StartsWith("== MainPage\n56\n", page);
            // Contacts matching on more than one word still appear only once.
            Assert.Equal(new[] { "- John Doe", "- Jonas Kowalski" }, Items(page));
            // The dial button is shown only when the list is empty, as the check for 99 further
            // down shows.
            Assert.DoesNotContain("<DialImage>", page);
            // Two deletes clear "56". Typing 4 then 2 gives pattern 24, which matches the Cyrillic
            // first letters of both names even though no setting has been turned on; OrderBy is
            // used because the test does not rely on their order.
            Assert.Equal(new[] { "- Иван Петров", "- Мария Иванова" }, Items(Do("tap del", "tap del", "tap 4", "tap 2")).OrderBy(s => s));
            Assert.Contains("<DialImage>", Do("tap 9", "tap 9"));
        }

        [Fact]
        public void TransliterationFindsCyrillicNamesByLatinLetters()
        {
            // Pattern 84 spells "Iv" in Latin letters, which no name has before transliteration is
            // switched on.
            Assert.Empty(Items(Do("tap 4", "tap 8")));
            AppSettings.getSettings().isTransliteration = true;
            // The setting only changes how names are coded, so the index must be rebuilt before it
            // takes effect.
            Rebuild();
            // The delete removes the 8 and the new 8 restores pattern 84, which now matches the
            // transliterated Cyrillic names.
            Assert.Equal(new[] { "- Иван Петров", "- Мария Иванова" }, Items(Do("tap del", "tap 8")).OrderBy(s => s));
        }

        [Fact]
        public void TypedTextIsRedUntilTheIndexIsReady()
        {
            // Marking the index as not ready makes the typed text show in red (ARGB FFFF0000), and
            // no list appears.
            ContactsTree.GetGlobalTree().TreeInitiated(false);
            Assert.Contains("\n56 (#FFFF0000)\n", Do("tap 5", "tap 6"));
            Rebuild();
            // After the rebuild the page searches again for the text already typed and drops the
            // red colour, with no further key press.
            Assert.Equal(new[] { "- John Doe", "- Jonas Kowalski" }, Items(PhoneHost.Describe()));
            Assert.Contains("\n56\n", PhoneHost.Describe());
        }

        [Fact]
        public void DeleteHoldZeroAndPrefixesEditTheTypedText()
        {
            Do("tap 5", "tap 6", "tap 3");
            // The second line of the page text is the typed text.
            Assert.Equal("56", Do("tap del").Split('\n')[1]);
            Type("2345678");
            // Holding the top panel for 700 ms deletes only part of the seven digits, so between
            // two and five are left; holding it for 2000 ms clears them all.
            Do("hold TopPanel 700");
            Assert.InRange(Typed().Length, 2, 5);
            Do("hold TopPanel 2000");
            Assert.Equal("0", Do("bar zero").Split('\n')[1]);
            Do("tap del");
            AppSettings.getSettings().isFirstZeroPlus = true;
            // With isFirstZeroPlus on, the zero key gives "+" as the first character and a plain 0
            // after that.
            Assert.Equal("+0", Do("bar zero", "bar zero").Split('\n')[1]);
            Do("tap del", "tap del");

            // Rectangle#6 turns on the frequent prefixes. Two of the three prefix fields are
            // filled, and tapping Ellipse returns to the main page.
            Do("bar settings", "tap Rectangle#6", "type Prefix1 +7 495", "type Prefix3 8 800", "tap Ellipse");
            // The prefix buttons show their text formatted like a phone number: "8 800" becomes
            // "880-0", and the unfilled second prefix is an empty button.
            Assert.Contains("\n[+7(495)]\n[]\n[880-0]\n", PhoneHost.Describe());
            // Tapping an empty prefix leaves the typed text empty, so the placeholder stays.
            Assert.Equal("Type a number or a name", Do("tap Prefix2").Split('\n')[1]);
            Do("tap Prefix1");
            Assert.Equal("+7(495)", Typed());
        }

        [Fact]
        public void DialButtonCallsTheTypedNumber()
        {
            Assert.StartsWith("phone: call Typed number 99\n", Do("tap 9", "tap 9", "tap DialImage"));
        }

        [Fact]
        public void ChoosingAContactCallsItsMobileOrMailsItOrShowsItsDetails()
        {
            // With isDefaultMobile on, choosing a contact starts the phone task straight away: the
            // first contact is called on its mobile number, the second on its work number, and the
            // third gets an e-mail. Each later search first deletes the two digits typed before.
            Assert.StartsWith("phone: call Anna Smith(Mobile) +7 495 123-45-67\n", Do("tap 2", "tap 6", "tap Anna Smith"));
            Assert.StartsWith("phone: call John Doe(Work) +1 212 555-0199\n", Do("tap del", "tap del", "tap 5", "tap 6", "tap John Doe"));
            Assert.StartsWith("phone: e-mail to lena@example.com", Do("tap del", "tap del", "tap 5", "tap 3", "tap Lena Ford"));

            AppSettings.getSettings().isDefaultMobile = false;
            // With isDefaultMobile off, choosing a contact opens its details instead: each number
            // has call and SMS icons, and the keypad is hidden.
            string details = Do("tap del", "tap del", "tap 2", "tap 6", "tap Anna Smith");
            Assert.DoesNotContain("phone:", details);
            Assert.Contains("\n- Anna Smith\n  - <CallIcon>  <SmsIcon>  +7 495 123-45-67  Mobile\n"
                + "  - <CallIcon#2>  <SmsIcon#2>  8 495 765-43-21  Work\n  - anna@example.com\n", details);
            Assert.DoesNotContain("[2 abc]", details);
            // Going back restores the keypad and the list for the pattern that was typed before.
            string back = Do("back");
            Assert.Contains("[2 abc]", back);
            Assert.Equal(new[] { "- Anna Smith" }, Items(back));
        }

        [Fact]
        public void DetailsCallTextOrMailTheChosenNumberOrAddress()
        {
            AppSettings.getSettings().isDefaultMobile = false;
            Do("tap 5", "tap 6", "tap Jonas Kowalski");
            // On the details page, selecting a number calls it and selecting an address mails it;
            // the two icons text or call the number.
            Assert.StartsWith("phone: call Jonas Kowalski (Work) 0044 20 7946 0958\n", Do("select 0044 20 7946 0958"));
            Assert.StartsWith("phone: sms to 0044 20 7946 0958", Do("tap SmsIcon"));
            Assert.StartsWith("phone: e-mail to jonas.k@example.net", Do("select jonas.k@example.net"));
            Assert.StartsWith("phone: call Jonas Kowalski (Work) 0044 20 7946 0958\n", Do("tap CallIcon"));
        }

        [Fact]
        public void CopyTakesTheTypedNumberOrTheContactsName()
        {
            // The copy menu item copies the typed text on the main page. On a contact's details
            // page the item copies the contact's name instead.
            Assert.StartsWith("phone: clipboard: 56\n", Do("tap 5", "tap 6", "bar copy number"));
            AppSettings.getSettings().isDefaultMobile = false;
            Assert.StartsWith("phone: clipboard: John Doe\n", Do("tap John Doe", "bar copy contact name"));
        }

        [Fact]
        public void StoreAndFeedbackMenuItemsOpenThePhonesTasks()
        {
            Assert.StartsWith("phone: store: rate and review\n", Do("bar rate and review"));
            Assert.StartsWith("phone: e-mail to feedback@dialer.example Feedback on ZalvaNor\n", Do("bar send feedback"));
            // The purchase item opens the store page of the app.
            Assert.StartsWith("phone: store: details of Applications YOUR_MARKETPLACE_APP_ID\n", Do("bar purchase full version"));
            PhoneHost.IsTrial = false;
            // Outside trial mode, a fresh start leaves the purchase item out of the menu.
            Assert.DoesNotContain("purchase", ZalvaNor.Example.Host.Start(Book));
        }

        [Fact]
        public void SettingsKeepTheirValuesAndTheMainPageAppliesThem()
        {
            string page = Do("bar settings");
            // Each setting is a check line followed by its tapping rectangle. The transliteration
            // line has no rectangle of its own and is toggled by tapping its label.
            Assert.Contains("PHONE DIALER\nsettings\n[x] Call mobile number by default\n<Rectangle>\n[x] Refresh contacts at start\n"
                + "<Rectangle#2>\n[ ] First zero is +\n<Rectangle#3>\n[ ] Show Cyrillic letters\n<Rectangle#4>\n"
                + "[ ] Find Cyrillic names by Latin letters\n[ ] Vibrate on keys\n<Rectangle#5>\n[ ] Show frequent prefixes\n"
                + "<Rectangle#6>\n(refresh contacts)\n<Ellipse>\napp bar: about", page);
            // Turns off the default mobile setting and turns on Cyrillic letters, transliteration,
            // vibration and prefixes. With prefixes on, the three empty prefix fields appear.
            page = Do("tap Rectangle", "tap Rectangle#4", "tap Find Cyrillic names by Latin letters", "tap Rectangle#5", "tap Rectangle#6");
            Assert.Contains("[ ] Call mobile number by default", page);
            Assert.Contains("[x] Find Cyrillic names by Latin letters\n[x] Vibrate on keys", page);
            Assert.Contains("Prefix1: []\nPrefix2: []\nPrefix3: []", page);
            page = Do("type Prefix2 +7 812", "tap Ellipse");
            // Back on the main page, Cyrillic letters now show on the keys, and only the second
            // prefix button has text.
            Assert.Contains("[2 abc абвг]", page);
            Assert.Contains("[]\n[+7(812)]\n[]\n", page);
            // With vibration on, a tap on the bar button vibrates for 10 ms before the about page
            // opens.
            Assert.StartsWith("phone: vibrate 10 ms", Do("bar about"));
            // Opening settings again shows the values kept from before, including the prefix as
            // typed.
            page = Do("bar settings");
            Assert.Contains("[ ] Call mobile number by default", page);
            Assert.Contains("[x] Show Cyrillic letters\n<Rectangle#4>\n[x] Find Cyrillic names by Latin letters\n[x] Vibrate on keys", page);
            Assert.Contains("Prefix2: [+7 812]", page);
            // A type command with no text empties the field.
            Assert.Contains("Prefix2: []", Do("type Prefix2"));

            PhoneHost.AddressBook.Add(Person("Xavier Young", "123"));
            // Refreshing keeps the settings page open. Once queued work has settled, the progress
            // mark is gone and the index holds the contact just added as its last entry.
            Assert.Contains("== Settings", Do("tap refresh contacts"));
            Assert.DoesNotContain("(progress)", PhoneHost.Describe());
            Assert.Equal("Xavier Young", ContactsTree.GetGlobalTree().m_AllContactsArray.Last().DisplayName);
            Assert.Contains("== AboutPro", Do("bar about"));
        }

        [Fact]
        public void AboutShowsItsTextsAndLeadsToSettingsOrBack()
        {
            string page = Do("bar about");
            Assert.Contains("== AboutPro\nPHONE DIALER\nabout\nA dialer that finds contacts by the keypad.\nSearch by the keypad\n", page);
            Assert.Contains("Thank you for using the dialer.\n<Rectangle>\napp bar: settings", page);
            Assert.Contains("== Settings", Do("bar settings"));
            Assert.Contains("== AboutPro", Do("back"));
            Assert.Contains("== MainPage", Do("tap Rectangle"));
        }

        [Fact]
        public void TheIndexIsSavedAndLoadedAtTheNextStartAndReadAgainWithAutoRefresh()
        {
            // Auto refresh is off, so the next tree is built from the saved index and not from the
            // changed address book.
            AppSettings.getSettings().isAutoRefresh = false;
            PhoneHost.AddressBook.Clear();
            PhoneHost.AddressBook.Add(Person("Jody Fox", "5"));
            ContactsTree next = new ContactsTree();
            PhoneHost.Settle();
            Assert.True(next.isTreeInitiated());
            Do("tap 5");
            // The search still finds the contacts from the saved index; the one added after saving
            // is missing.
            Assert.Equal(new[] { "John Doe", "Jonas Kowalski" }, next.SearchContacts(65).Select(c => c.DisplayName));

            // With auto refresh on, the new tree reads the address book again, so only the added
            // contact matches.
            AppSettings.getSettings().isAutoRefresh = true;
            next = new ContactsTree();
            PhoneHost.Settle();
            // The search pattern is set on the global tree, because the search compares the
            // pattern against it.
            ContactsTree.GetGlobalTree().SetCurrentSearchPattern(65);
            Assert.Equal(new[] { "Jody Fox" }, next.SearchContacts(65).Select(c => c.DisplayName));
        }

        [Fact]
        public void DeactivatingRemovesTheAdAndUnhandledExceptionsAreHandled()
        {
            // Deactivating the app removes the ad, and activating it shows the ad again.
            string page = Do("deactivate");
            Assert.StartsWith("phone: ad removed\n", page);
            Assert.DoesNotContain("(ad)", page);
            page = Do("activate");
            Assert.StartsWith("phone: ad shown\n", page);
            Assert.Contains("(ad)", page);

            // An exception thrown from queued dispatcher work is handled, so the main page still
            // answers the next key press.
            PhoneHost.Find("LayoutRoot").Dispatcher.BeginInvoke(() => throw new InvalidOperationException());
            PhoneHost.Settle();
            Assert.Contains("== MainPage", Do("tap 5"));
        }
    }
}

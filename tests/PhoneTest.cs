/*
 * Base for the job and rule tests. The constructor deletes saved settings and the saved index,
 * resets the shared settings to their defaults and starts the main page. Dispose closes the host
 * and deletes the files again. Tests then drive the page through Do, Type, Typed and Items and
 * build test contacts with Person.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone;
using Microsoft.Phone.UserData;
using Xunit;
using ZalvaNor;
using ZalvaNor.Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts the app from the example host with the sample address book, default
    /// settings and a freshly built index, and cleans isolated storage when it ends.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// The sample address book is read once and shared by all tests; its line count is compared
        /// with the size of the index.
        /// </summary>
        protected static readonly string[] Book = File.ReadAllLines("addressbook.txt");
        protected readonly string StartPage;

        protected PhoneTest()
        {
            // Cleaning first stops a settings or index file left by an earlier run from being
            // loaded at start.
            Clean();
            PhoneHost.IsTrial = true;
            AppSettings s = AppSettings.getSettings();
            s.isDefaultMobile = s.isAutoRefresh = true;
            s.isFirstZeroPlus = s.isRussiaSupported = s.isTransliteration = s.isPrefixes = s.isVibrate = false;
            s.frequentPrefixes.Clear();
            StartPage = Host.Start(Book);
            Rebuild();
        }

        public void Dispose()
        {
            PhoneHost.Close();
            Clean();
        }

        static void Clean()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (string file in new[] { "settings.dat", ContactsTree.fileName })
                    if (store.FileExists(file)) store.DeleteFile(file);
        }

        protected static void Rebuild()
        {
            // Builds the index again from the address book, and Settle waits until that queued
            // work is done.
            ContactsTree.GetGlobalTree().ManualRefreshTree();
            PhoneHost.Settle();
            PhoneHost.Describe();
        }

        protected static string Do(params string[] commands)
        {
            string page = null;
            // Commands run in order and only the page after the last one is returned. With no
            // commands, the result is null.
            foreach (string command in commands) page = Host.Do(command);
            return page;
        }

        /// <summary>Clears the typed text and types anew through the main page's own TypeButton ('+' is the zero key, '<' delete).</summary>
        protected static string Type(string keys)
        {
            MainPage page = (MainPage)PhoneHost.Find("LayoutRoot").Parent;
            // Delete presses, as many as the longest typed text, clear whatever was typed before
            // the new keys.
            keys = new string('<', MainPage.maxNumberLength) + keys;
            // The keys are pressed on the page's dispatcher, so Settle must run before the text is
            // read.
            page.Dispatcher.BeginInvoke(() => { foreach (char ch in keys) page.TypeButton(ch == '+' ? 11 : ch == '<' ? 12 : ch - '0'); });
            PhoneHost.Settle();
            return Typed();
        }

        protected static string Typed() { return ((System.Windows.Controls.TextBlock)PhoneHost.Find("TypedPhone")).Text; }

        /// <summary>
        /// Only top-level list lines start with "- "; the indented detail lines start with spaces
        /// and are left out.
        /// </summary>
        protected static string[] Items(string page) { return page.Split('\n').Where(l => l.StartsWith("- ")).ToArray(); }

        protected static Contact Person(string name, string number)
        {
            return new Contact { DisplayName = name, PhoneNumbers = new[] { new ContactPhoneNumber { PhoneNumber = number } } };
        }
    }
}

/*
 * Implements a dialer page where digit keys and prefix buttons build a typed pattern. The pattern
 * is shown as a formatted phone number and, once at least two digits are present, handed to a
 * shared contacts tree for asynchronous matching. The pattern is kept twice: as text, and as a
 * long that holds the digits in reverse order with a matching power of ten. TypeButton and
 * PrefButton_Click update both forms before RefreshList redraws. Choosing a match starts a phone
 * contacts search by name, whose result either calls or emails directly or opens a details list of
 * phones and emails. One ad control is shared statically between page instances and the
 * application's activation handlers.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text;
using System.Collections.Generic;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.UserData;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Advertising.Mobile.UI;
using System.Windows.Media;

namespace ZalvaNor
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Upper bound on typed digits: TypeButton's overflow guard stops appending at 13 digits,
        /// and the value also sizes the builders.
        /// </summary>
        public const int maxNumberLength = 13;
        StringBuilder m_SearchPattern;
        /// <summary>
        /// m_SearchPatternNum stores the typed digits reversed, with the first typed digit in the
        /// units place, and m_SearchPatternDegree is 10 raised to the digit count. Typing 4 then 7
        /// gives 74 and 100.
        /// </summary>
        long m_SearchPatternNum, m_SearchPatternDegree = 1;
        ContactsTree m_ContactsTree;
        AppSettings m_Settings;
        Message m_Message;
        myTimer m_Start = new myTimer();
        Contacts m_PhoneContacts;
        /// <summary>
        /// Display name of the contact last chosen from the match list. It filters the name search
        /// results and labels calls and clipboard copies.
        /// </summary>
        string m_CurrentOneContact = "";
        /// <summary>
        /// Set by the press handlers of the call and SMS buttons; decides whether a chosen contact
        /// phone is dialed or messaged.
        /// </summary>
        bool m_isSMS;
        /// <summary>
        /// Kept so ShowDetails can relabel it between copying the typed number and copying the
        /// contact name.
        /// </summary>
        ApplicationBarMenuItem m_CopyMenuItem;

        public MainPage()
        {
            InitializeComponent();
            m_Message = new Message(this);
            m_Settings = AppSettings.getSettings();
            m_ContactsTree = ContactsTree.GetGlobalTree();
            m_SearchPattern = new StringBuilder(maxNumberLength);
            m_PhoneContacts = new Contacts();
            // Every name search started from the match list reports back through SearchOneContact.
            m_PhoneContacts.SearchCompleted += new EventHandler<ContactsSearchEventArgs>(SearchOneContact);
            BuildAppBar();
        }

        /// <summary>
        /// Builds the application bar in code: settings, zero-key and about buttons, then copy,
        /// rate, feedback and purchase menu items. The purchase item is added only while the paid
        /// version is not purchased.
        /// </summary>
        private void BuildAppBar()
        {
            ApplicationBar bar = new ApplicationBar();
            bar.IsVisible = true;
            bar.IsMenuEnabled = true;
            ApplicationBar = bar;

            ApplicationBarIconButton button = new ApplicationBarIconButton(new Uri(@"/Images/appbar.feature.settings.rest.png", UriKind.Relative));
            button.Text = AppResources.AppBarButtonSettings;
            button.Click += new EventHandler(appBarButtonSettings_Click);
            bar.Buttons.Add(button);

            button = new ApplicationBarIconButton(new Uri(@"/Images/appbar.basecircle.rest.png", UriKind.Relative));
            button.Text = AppResources.AppBarButtonZeroKey;
            button.Click += new EventHandler(appBarButtonZero_Click);
            bar.Buttons.Add(button);

            button = new ApplicationBarIconButton(new Uri(@"/Images/appbar.questionmark.rest.png", UriKind.Relative));
            button.Text = AppResources.AppBarButtonAbout;
            button.Click += new EventHandler(appBarButtonAbout_Click);
            bar.Buttons.Add(button);

            ApplicationBarMenuItem item = new ApplicationBarMenuItem(AppResources.AppBarMenuCopyPhoneToClipboard);
            item.Click += new EventHandler(ApplicationBarMenuItem_Copy_Click);
            bar.MenuItems.Add(item);
            m_CopyMenuItem = item;

            item = new ApplicationBarMenuItem(AppResources.AppBarMenuRateAndReview);
            item.Click += new EventHandler(ApplicationBarMenuItem_RateReview_Click);
            bar.MenuItems.Add(item);

            item = new ApplicationBarMenuItem(AppResources.AppBarMenuSendFeedback);
            item.Click += new EventHandler(ApplicationBarMenuItem_Feedback_Click);
            bar.MenuItems.Add(item);

            if (!myToolBox.isPurchased())
            {
                item = new ApplicationBarMenuItem(AppResources.AppBarMenuPurchasePaidVersion);
                item.Click += new EventHandler(ApplicationBarMenuItem_Purchase_Click);
                bar.MenuItems.Add(item);
            }
        }

        void Vibrate()
        {
            myToolBox.Vibrate();
        }

        public bool isShowDetails()
        {
            // Details mode is recognised purely by the contact details list being visible.
            return lbContacts.Visibility == Visibility.Visible;
        }
        /// <summary>
        /// Swaps between the contact details list and the keypad with its match list; the two are
        /// never visible together.
        /// </summary>
        private void ShowDetails(bool show = true)
        {
            lbContacts.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            lbChoice.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            PhoneButtonsPanel.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            if (m_CopyMenuItem != null)
                m_CopyMenuItem.Text = show ? AppResources.AppBarMenuCopyContactToClipboard : AppResources.AppBarMenuCopyPhoneToClipboard;
        }
        /// <summary>
        /// Key codes 0 to 9 are digits, 11 is the zero key mapped to 0, and 12 deletes the last
        /// character. Any exception is shown only when a debugger is attached.
        /// </summary>
        public void TypeButton(int buttonCode)
        {
            try
            {
                if (buttonCode == 11) buttonCode = 0;
                ShowDetails(false);
                char ch = (char)('0' + buttonCode);
                // With this setting on, a zero typed as the first character is shown as a plus
                // sign but is still stored as digit 0 in the numeric pattern.
                if (buttonCode == 0 && m_SearchPattern.Length < 1 && m_Settings.isFirstZeroPlus)
                {
                    ch = '+';
                }
                if (buttonCode == 12) // "DEL" code
                {
                    if (m_SearchPattern.Length > 0)
                    {
                        m_SearchPattern.Remove(m_SearchPattern.Length - 1, 1);
                        // Removing the last typed digit drops the highest power of ten: 74 with
                        // degree 100 becomes degree 10, and 74 % 10 = 4.
                        if (m_SearchPatternDegree >= 10)
                        {
                            m_SearchPatternDegree /= 10;
                            m_SearchPatternNum %= m_SearchPatternDegree;
                        }
                    }
                }
                else if (m_SearchPatternDegree / 1000000000 < 10000) // we need to prevent LONG overflow
                {
                    // The guard lets a digit in only while the degree is below 10^13, so at most
                    // 13 digits are kept and the degree cannot overflow a long.
                    m_SearchPattern.Append(ch);
                    // Each new digit goes into the next higher place, keeping the reversed layout
                    // that str2degree also produces.
                    m_SearchPatternNum += buttonCode * m_SearchPatternDegree;
                    m_SearchPatternDegree *= 10;
                }
                RefreshList();
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    Message.Box(e.Message);
                }
            }
        }

        /// <summary>
        /// Keeps only digits and plus signs, so '+7 (495) 123-45-67' becomes '+74951234567'.
        /// </summary>
        private string FilterNumbers(string phone)
        {
            StringBuilder sb = new StringBuilder(maxNumberLength);
            for (int i = 0; i < phone.Length; i++)
            {
                char ch = phone[i];
                if (ch == '+' || (ch >= '0' && ch <= '9'))
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Groups a number as a country or trunk prefix, a bracketed three-digit code, a
        /// three-digit block and then two-digit blocks, with the last block taking what remains.
        /// Tracing '+74951234567': the plus prefix is found, and 7 is one of the one-digit country
        /// codes 1 and 7, so '+7' is taken. Then come '(495)', '123-', '45-' and finally '67',
        /// giving '+7(495)123-45-67'.
        /// </summary>
        private string FormatPhoneNumber(string phoneNum)
        {
            int trimLeft = 0, i, Len;
            bool isFormatted = false;
            StringBuilder sb = new StringBuilder(26);
            string Prefix;
            string[] prefixes = { "810", "+", "00" };
            string[] trunkPrefixes = { "8", "0" };
            Len = 0;
            phoneNum = FilterNumbers(phoneNum);
            try
            {
                // The first entries, 810 here and 8 among the trunk prefixes, are tried only when
                // Russian support is on; otherwise the search starts at index 1.
                for (i = m_Settings.isRussiaSupported ? 0 : 1; i < prefixes.Length; i++)
                {
                    Prefix = prefixes[i];
                    if (phoneNum.IndexOf(Prefix) == 0)
                    {
                        // The country code is one digit when it starts with 1 or 7, and two
                        // otherwise. A bare '+' makes Substring throw, and the catch returns the
                        // filtered number unformatted.
                        trimLeft = Prefix.Length + ("17".IndexOf(phoneNum.Substring(Prefix.Length, 1)) >= 0 ? 1 : 2);
                        sb.Append(phoneNum, Len, trimLeft);
                        Len = trimLeft;
                        isFormatted = true;
                        break;
                    }
                }
                if (!isFormatted)
                {
                    for (i = m_Settings.isRussiaSupported ? 0 : 1; i < trunkPrefixes.Length; i++)
                    {
                        Prefix = trunkPrefixes[i];
                        if (phoneNum.IndexOf(Prefix) == 0)
                        {
                            trimLeft = Prefix.Length;
                            sb.Append(phoneNum, Len, trimLeft);
                            Len = trimLeft;
                            isFormatted = true;
                            break;
                        }
                    }
                }

                // The bracketed code follows only a recognised prefix and holds up to three
                // digits. A number with no prefix goes straight to the digit blocks, so '1234567'
                // becomes '123-45-67'.
                if (isFormatted && Len < phoneNum.Length)
                {
                    trimLeft = phoneNum.Length - Len > 3 ? 3 : (phoneNum.Length - Len);
                    sb.Append("(");
                    sb.Append(phoneNum, Len, trimLeft);
                    sb.Append(")");
                    Len += trimLeft;
                }

                if (phoneNum.Length - Len > 3)
                {
                    trimLeft = 3;
                    sb.Append(phoneNum, Len, trimLeft);
                    sb.Append("-");
                    Len += trimLeft;
                    // Stops once three or fewer digits remain; after at least one three-digit
                    // block this leaves a tail of two or three digits, appended without a trailing
                    // dash.
                    while (phoneNum.Length - Len > 3)
                    {
                        trimLeft = 2;
                        sb.Append(phoneNum, Len, trimLeft);
                        sb.Append("-");
                        Len += trimLeft;
                    }
                }
            }
            catch (Exception)
            {
                return phoneNum;
            }
            sb.Append(phoneNum, Len, phoneNum.Length - Len);
            return sb.ToString();
        }

        /// <summary>
        /// Redraws the typed number and decides whether to search. Fewer than two digits resets the
        /// tree's search pattern, an uninitialised tree turns the number red, and otherwise a
        /// search is started.
        /// </summary>
        public void RefreshList()
        {
            // Prefix buttons appear only while nothing is typed and the setting allows them.
            PrefixPanel.Visibility = m_SearchPattern.Length == 0 && m_Settings.isPrefixes
                ? Visibility.Visible : Visibility.Collapsed;
            // Old matches are cleared before any new search, so stale results are not shown.
            lbChoice.ItemsSource = null;
            // A degree below 100 means zero or one digit has been typed.
            if (m_SearchPatternDegree < 100)
            {
                DialButton.Visibility = Visibility.Collapsed;
                m_ContactsTree.SetCurrentSearchPattern(0);
                TypedPhone.Text = m_SearchPattern.Length == 0 ? AppResources.MainPageTypePhoneOrContact
                    : FormatPhoneNumber(m_SearchPattern.ToString());
                return;
            }
            else if (m_ContactsTree.isTreeInitiated())
            {
                // Restores the theme foreground after the red shown while the tree was not ready;
                // falls back to null when the theme brush is missing.
                TypedPhone.Foreground = (Application.Current.Resources.Contains("PhoneForegroundBrush") ?
                    Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush : null);
                // 1 000 000 000 because of Phone is 10 digit long
                if (m_SearchPatternDegree <= 1000000000)
                {
                    // Only patterns of at most nine digits are searched, and those numbers stay
                    // below 10^9, so the cast to int cannot overflow. Longer patterns leave the
                    // match list cleared.
                    m_ContactsTree.AsynchSearchContacts((int)m_SearchPatternNum, this);
                }
            }
            else
            {
                // Opaque red marks that the contacts tree is not initiated yet.
                Color color = new Color();
                color.R = 255;
                color.G = 0;
                color.B = 0;
                color.A = 255;
                TypedPhone.Foreground = new SolidColorBrush(color);
            }
            TypedPhone.Text = FormatPhoneNumber(m_SearchPattern.ToString());
        }

        /// <summary>
        /// Rebuilds the reversed numeric pattern from text by reading characters from last to
        /// first, treating '+' as 0. For example, '+7495' gives pattern 59470 and degree 100000,
        /// the same values that typing those keys produces.
        /// </summary>
        private void str2degree(string s, ref long pattern, ref long degree)
        {
            degree = 1;
            pattern = 0;
            for (int i = s.Length - 1; i >= 0; i--)
            {
                char ch = s[i];
                if (ch == '+') ch = '0';
                Int32 digit = ch - '0';
                pattern = pattern * 10 + digit;
                degree = degree * 10;
            }
        }

        private void appBarButtonSettings_Click(object sender, EventArgs e)
        {
            myToolBox.Vibrate();

            Uri uri = new Uri("/ZalvaNor;component/Settings.xaml", UriKind.Relative);
            NavigationService.Navigate(uri);
        }
        private void appBarButtonZero_Click(object sender, EventArgs e)
        {
            myToolBox.Vibrate();
            // Code 11 is TypeButton's zero key.
            TypeButton(11);
        }
        private void appBarButtonAbout_Click(object sender, EventArgs e)
        {
            myToolBox.Vibrate();

            Uri uri = new Uri("/ZalvaNor;component/AboutPro.xaml", UriKind.Relative);
            NavigationService.Navigate(uri);
        }

        /// <summary>
        /// A chosen match starts a name search in the phone contacts; SearchOneContact handles the
        /// result.
        /// </summary>
        private void lbChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Vibrate();
                ContactEx cont = (ContactEx)e.AddedItems[0];
                if (cont != null)
                {
                    m_CurrentOneContact = cont.DisplayName;
                    m_PhoneContacts.SearchAsync(cont.DisplayName, FilterKind.DisplayName, "OneContact");
                }
            }
            // Clearing the selection lets the same contact be chosen again. The change event this
            // raises carries no added items and is ignored.
            lbChoice.SelectedIndex = -1;
        }

        /// <summary>
        /// Keeps only contacts whose display name equals the chosen one exactly and acts on the
        /// first of them; every branch ends with break.
        /// </summary>
        void SearchOneContact(object sender, ContactsSearchEventArgs e)
        {
            var v = e.Results.Where(c =>
            {
                return c.DisplayName == m_CurrentOneContact;
            });
            foreach (var contact in v)
            {
                if (m_Settings.isDefaultMobile)
                {
                    string DisplayTogetherName = null;
                    string AnyPhone = null;
                    string AnyEmail = null;
                    // Each number overwrites the label and number, stopping at the first mobile
                    // one. A mobile number therefore wins, and otherwise the last listed number is
                    // used.
                    foreach (var phone in contact.PhoneNumbers)
                    {
                        DisplayTogetherName = contact.DisplayName + "(" + phone.Kind.ToString() + ")";
                        AnyPhone = phone.PhoneNumber;
                        if (phone.Kind == PhoneNumberKind.Mobile)
                        {
                            break;
                        }
                    }
                    if (DisplayTogetherName != null)
                    {
                        myToolBox.CallPhone(DisplayTogetherName, AnyPhone);
                        break;
                    }
                    // With no phone number, the first email address is used; a contact with
                    // neither leads to no action.
                    foreach (var email in contact.EmailAddresses)
                    {
                        AnyEmail = email.EmailAddress;
                        break;
                    }
                    if (AnyEmail == null)
                    {
                        break;
                    }
                    myToolBox.SendEmail(AnyEmail);
                    break;
                }
                else
                {
                    // Binds the filtered query itself, so the details list enumerates the matching
                    // contacts when it renders.
                    lbContacts.ItemsSource = v;
                    ShowDetails(true);
                    break;
                }
            }
        }

        private void lbChoice_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's; any exception during lookup
        /// gives null.
        /// </summary>
        public Style GetStyle(string styleName)
        {
            Style style;
            try
            {
                style = this.Resources[styleName] as Style;
                if (style == null)
                {
                    style = Application.Current.Resources[styleName] as Style;
                }
            }
            catch
            {
                return null;
            }
            return style;
        }

        //Adding new ad control to a grid
        static AdControl myAdvertisement;
        /// <summary>
        /// The ad and its host grid are static, shared by every page instance and by the App
        /// activation handlers that call these methods without a grid.
        /// </summary>
        static Grid myGrid;
        /// <summary>
        /// Registers a grid when one is given and adds a single ad control to row 1 of the
        /// registered grid. With no grid known it does nothing, and an existing ad is never added
        /// twice.
        /// </summary>
        public static void AddAdvertisement(Grid gr = null)
        {
            if (myGrid == null && gr == null) return;
            if (gr != null) myGrid = gr;
            if (myAdvertisement != null) return;
            myAdvertisement = new AdControl("YOUR_AD_APPLICATION_ID", "YOUR_AD_UNIT_ID", true);
            myAdvertisement.Height = 80;
            myAdvertisement.Width = 480;
            myAdvertisement.HorizontalAlignment = HorizontalAlignment.Left;
            myAdvertisement.VerticalAlignment = VerticalAlignment.Top;
            myAdvertisement.Visibility = Visibility.Visible;
            myAdvertisement.SetValue(Grid.RowProperty, 1);
            myGrid.Children.Add(myAdvertisement);
        }
        /// <summary>
        /// Removes the ad from the registered grid and drops it. Passing a grid also forgets the
        /// grid, so a later call without one cannot add the ad to that page again.
        /// </summary>
        public static void DeleteAdvertisement(Grid gr = null)
        {
            if (myGrid == null) return;
            if ((myAdvertisement != null) && myGrid.Children.Contains(myAdvertisement))
                myGrid.Children.Remove(myAdvertisement);
            myAdvertisement = null;
            if (gr != null) myGrid = null;
        }

        /// <summary>
        /// Applies the current settings on each load, fills up to three prefix buttons and redraws;
        /// any exception is swallowed.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AddAdvertisement(LayoutRoot);
                tbTrial.Visibility = Visibility.Collapsed;
                ShowDetails(false);
                myButton.doVibrate = m_Settings.isVibrate;
                myButton.ShowRussian(m_Settings.isRussiaSupported);
                PrefixPanel.Visibility = m_Settings.isPrefixes ? Visibility.Visible : Visibility.Collapsed;
                int i = 0;
                // Only the first three frequent prefixes get a button; further entries are
                // skipped.
                foreach (var pref in m_Settings.frequentPrefixes)
                {
                    switch (i)
                    {
                        case 0:
                            Prefix1.TextNumeric = FormatPhoneNumber(FilterNumbers(pref));
                            break;
                        case 1:
                            Prefix2.TextNumeric = FormatPhoneNumber(FilterNumbers(pref));
                            break;
                        case 2:
                            Prefix3.TextNumeric = FormatPhoneNumber(FilterNumbers(pref));
                            break;
                        default:
                            break;
                    }
                    i++;
                }
                RefreshList();
            }
            catch (Exception)
            {
            }
        }

        private void DelButton_Click(object sender, RoutedEventArgs e)
        {
            TypeButton(12);
        }

        /// <summary>
        /// Strips formatting from a prefix label, so '+7(495)' gives '+7495'.
        /// </summary>
        private string filterPref(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '+' || (ch >= '0' && ch <= '9'))
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Replaces the typed pattern with the prefix digits and recomputes the numeric pattern
        /// through str2degree, so text and number stay in step.
        /// </summary>
        private void PrefButton_Click(object sender, EventArgs e)
        {
            myButton btn = sender as myButton;
            if (btn != null)
            {
                string pref = btn.TextNumeric;
                if (pref != null && pref.Length > 0)
                {
                    string pattern = filterPref(pref);
                    m_SearchPattern.Clear();
                    m_SearchPattern.Append(pattern);
                    str2degree(pattern, ref m_SearchPatternNum, ref m_SearchPatternDegree);
                    RefreshList();
                }
            }
        }

        private void Button_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Back first leaves details mode and cancels the navigation; only from the keypad view
        /// does it leave the page.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (lbContacts.Visibility == Visibility.Visible)
            {
                ShowDetails(false);
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Calls or texts the chosen number depending on which button was last pressed. A call is
        /// labelled with the contact name and the number kind.
        /// </summary>
        private void lbContactPhones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox list = sender as ListBox;
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    Vibrate();
                    ContactPhoneNumber phone = (ContactPhoneNumber)e.AddedItems[0];
                    if (phone != null)
                    {
                        if (!m_isSMS)
                        {
                            myToolBox.CallPhone(m_CurrentOneContact + " (" + phone.Kind.ToString() + ")", phone.PhoneNumber);
                        }
                        else
                        {
                            myToolBox.SendSms(phone.PhoneNumber);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    Message.Box(e1.Message);
                }
            }
            // The selection is cleared even after a failure, so the same number can be picked
            // again.
            if (list != null)
            {
                list.SelectedIndex = -1;
            }
        }

        private void lbContactEmails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox list = sender as ListBox;
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    Vibrate();
                    ContactEmailAddress email = (ContactEmailAddress)e.AddedItems[0];
                    if (email != null)
                    {
                        myToolBox.SendEmail(email.EmailAddress);
                    }
                }
            }
            catch (Exception e1)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    Message.Box(e1.Message);
                }
            }
            if (list != null)
            {
                list.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Timer tick that deletes one more character while the top panel stays pressed.
        /// </summary>
        private void Repeat(object sender, EventArgs e)
        {
            Vibrate();
            TypeButton(12);
        }

        DispatcherTimer m_Timer;
        /// <summary>
        /// Deletes one character at once, then keeps deleting through a 300 ms timer created on
        /// first use until the pointer leaves the panel. Repeating is off while a debugger is
        /// attached.
        /// </summary>
        private void TopPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_Timer == null)
            {
                m_Timer = new DispatcherTimer();
                m_Timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                m_Timer.Tick += new EventHandler(Repeat);
            }
            Vibrate();
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                m_Timer.Start();
            }
            TypeButton(12);
        }

        private void TopPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void TopPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_Timer != null) m_Timer.Stop();
        }

        /// <summary>
        /// In details mode copies the contact name; otherwise copies the typed number as displayed,
        /// with formatting.
        /// </summary>
        private void ApplicationBarMenuItem_Copy_Click(object sender, EventArgs e)
        {
            if (isShowDetails())
            {
                Clipboard.SetText(m_CurrentOneContact);
                return;
            }
            Clipboard.SetText(TypedPhone.Text);
        }

        /// <summary>
        /// Appends only digits and plus signs from the clipboard to the typed text, then redraws.
        /// </summary>
        private void ApplicationBarMenuItem_Paste_Click(object sender, EventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                m_SearchPattern.Append(FilterNumbers(Clipboard.GetText()));
                RefreshList();
            }
        }

        private void ApplicationBarMenuItem_Feedback_Click(object sender, EventArgs e)
        {
            var task = new EmailComposeTask
            {
                To = "feedback@dialer.example",
                Subject = "Feedback on ZalvaNor",
            };
            task.Show();
        }


        /// <summary>
        /// Failures to open the store review page are ignored.
        /// </summary>
        private void ApplicationBarMenuItem_RateReview_Click(object sender, EventArgs e)
        {
            try
            {
                MarketplaceReviewTask reviewTask = new MarketplaceReviewTask();
                reviewTask.Show();
            }
            catch (Exception )
            {
            }
        }

        private void ApplicationBarMenuItem_ShowStatistics_Click(object sender, EventArgs e)
        {
            Message.Box(myTimer.GetStatistics());
        }

        private void myButton_Click(object sender, EventArgs e)
        {
            myButton btn = sender as myButton;
            if (btn != null)
            {
                // The key's digit comes from the first character of its label.
                TypeButton(btn.TextNumeric[0] - '0');
            }
        }

        private void CallButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_isSMS = false;
        }

        private void SmsButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_isSMS = true;
        }

        /// <summary>
        /// Dials the raw typed pattern, without formatting, under a fixed display name.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Vibrate();
            PhoneCallTask phoneCallTask = new PhoneCallTask();
            phoneCallTask.DisplayName = AppResources.MainPageTypedPhone;
            phoneCallTask.PhoneNumber = m_SearchPattern.ToString();
            phoneCallTask.Show();
        }

        private void DialButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lbContactPhones_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the store details page for the paid version; failures are ignored.
        /// </summary>
        private void ApplicationBarMenuItem_Purchase_Click(object sender, EventArgs e)
        {
            try
            {
                MarketplaceDetailTask detailsTask = new MarketplaceDetailTask();
                detailsTask.ContentIdentifier = "YOUR_MARKETPLACE_APP_ID";
                detailsTask.ContentType = MarketplaceContentType.Applications;
                detailsTask.Show();
            }
            catch (Exception)
            {
            }
        }

        private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Selection in the details list is always cleared; actions come from the phone and email
        /// lists.
        /// </summary>
        private void lbContacts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox list = sender as ListBox;
            if (list != null)
            {
                list.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Passing the grid forgets it as well as removing the ad, so a later app activation will
        /// not add the ad back to an unloaded page.
        /// </summary>
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteAdvertisement(LayoutRoot);
            }
            catch (Exception)
            {
            }        
        }
    }
}

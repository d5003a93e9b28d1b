/*
 * Mirrors the shared settings object into checkboxes and three prefix text boxes when the page is
 * built. The page writes them back and saves when it unloads, so edits persist only through that
 * unload step. The refresh button clears the shared tree's initiated flag and starts a rebuild. A
 * 100 ms timer then polls the flag until the tree reports ready and hides the progress bar.
 * Tapping a tagged rectangle toggles the checkbox matching its tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;

namespace ZalvaNor
{
    public partial class Settings : PhoneApplicationPage
    {
        AppSettings appSettings = AppSettings.getSettings();
        ContactsTree m_Tree = ContactsTree.GetGlobalTree();
        System.Windows.Threading.DispatcherTimer m_Timer = new System.Windows.Threading.DispatcherTimer();

        // Constructor
        public Settings()
        {
            InitializeComponent();

            ApplicationTitle.Text = AppResources.SettingsAppName;
            PageTitle.Text = AppResources.SettingsPageName;
            MobileByDefault.Content = AppResources.SettingsCallByDefault;
            AutoRefreshContacts.Content = AppResources.SettingsAutoRefresh;
            ZeroPlus.Content = AppResources.SettingsFirstZeroIsPlus;
            RusSupport.Content = AppResources.SettingsShowCyrillic;
            RusTranslit.Content = AppResources.SettingsRussianTransliterate;
            Vibrate.Content = AppResources.SettingsVibrate;
            ShowPrefixes.Content = AppResources.SettingsShowPrefixes;
            RefreshButton.Content = AppResources.SettingsRunRefresh;

            MobileByDefault.IsChecked = appSettings.isDefaultMobile;
            AutoRefreshContacts.IsChecked = appSettings.isAutoRefresh;
            ZeroPlus.IsChecked = appSettings.isFirstZeroPlus;
            RusSupport.IsChecked = appSettings.isRussiaSupported;
            RusTranslit.IsChecked = appSettings.isTransliteration;
            ShowPrefixes.IsChecked = appSettings.isPrefixes;
            Vibrate.IsChecked = appSettings.isVibrate;

            // This sets the panel's starting visibility from the saved flag. After that, the
            // ShowPrefixes Checked and Unchecked handlers keep it in step.
            PrefixPanel.Visibility = appSettings.isPrefixes ? Visibility.Visible : Visibility.Collapsed;

            // i is the item's position, so only the first three prefixes reach the boxes and any
            // extras are ignored. With a two-item list, Prefix1 and Prefix2 are filled and Prefix3
            // keeps its XAML text.
            int i = 0;
            foreach (var item in appSettings.frequentPrefixes)
            {
                switch (i)
                {
                    case 0:
                        Prefix1.Text = item;
                        break;
                    case 1:
                        Prefix2.Text = item;
                        break;
                    case 2:
                        Prefix3.Text = item;
                        break;
                }
                i++;
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
                Uri uri_to_go = new Uri("/ZalvaNor;component/AboutPro.xaml", UriKind.Relative);
                NavigationService.Navigate(uri_to_go);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so a null state falls back to a default: true for mobile and
            // auto-refresh, false for the other flags.
            appSettings.isDefaultMobile = MobileByDefault.IsChecked ?? true;
            appSettings.isAutoRefresh = AutoRefreshContacts.IsChecked ?? true;
            appSettings.isFirstZeroPlus = ZeroPlus.IsChecked ?? false;
            appSettings.isRussiaSupported = RusSupport.IsChecked ?? false;
            // Transliteration is stored as true only when Russian support is also checked. For
            // example, RusTranslit checked with RusSupport unchecked saves false.
            appSettings.isTransliteration = (RusSupport.IsChecked ?? false) ? (RusTranslit.IsChecked ?? false) : false;
            appSettings.isPrefixes = ShowPrefixes.IsChecked ?? false;
            // The list is rebuilt from all three boxes in order, so after saving it always holds
            // exactly three entries, empty text included.
            appSettings.frequentPrefixes.Clear();
            appSettings.frequentPrefixes.AddLast(Prefix1.Text);
            appSettings.frequentPrefixes.AddLast(Prefix2.Text);
            appSettings.frequentPrefixes.AddLast(Prefix3.Text);
            appSettings.isVibrate = Vibrate.IsChecked ?? false;

            // Save runs after every field is assigned, so it persists the complete set of values.
            appSettings.Save();
        }

        private void MobileByDefault_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RefreshProgressBar.Visibility = Visibility.Visible;
            // The flag is cleared before the rebuild so a stale true from an earlier load cannot
            // make the first tick stop the timer at once.
            m_Tree.TreeInitiated(false);
            m_Tree.ManualRefreshTree();
            // A 100 ms interval polls the tree about ten times a second.
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            // Detached first, so repeated presses attach StopTimer to the timer only once.
            m_Timer.Tick -= new EventHandler(StopTimer);
            m_Timer.Tick += new EventHandler(StopTimer);
            m_Timer.Start();
        }

        private void StopTimer(object sender, EventArgs e)
        {
            // While the flag stays false, the timer keeps ticking and the progress bar stays
            // visible.
            if (m_Tree.isTreeInitiated())
            {
                m_Timer.Stop();
                RefreshProgressBar.Visibility = Visibility.Collapsed;
            }
        }

        private void ShowPrefixes_Unchecked(object sender, RoutedEventArgs e)
        {
            PrefixPanel.Visibility = Visibility.Collapsed;
        }

        private void ShowPrefixes_Checked(object sender, RoutedEventArgs e)
        {
            PrefixPanel.Visibility = Visibility.Visible;
        }

        private void Ellipse_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            myToolBox.Vibrate();
            NavigationService.GoBack();
        }

        private void ContentPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a Rectangle, a Tag that is not a string, tag "2", or any
            // unlisted tag falls through to the debug message. RusTranslit has no tag here, so it
            // cannot be toggled this way.
            string sTag = "";
            Rectangle on_label = sender as Rectangle;
            if (on_label != null)
            {
                sTag = on_label.Tag as string;
                if (sTag != null)
                {
                    switch (sTag)
                    {
                        case "0":
                            // Negating a bool? leaves null as null, so an indeterminate box stays
                            // indeterminate. Unloaded then maps it to its default.
                            MobileByDefault.IsChecked = ! MobileByDefault.IsChecked;
                            return;
                        case "1":
                            AutoRefreshContacts.IsChecked = ! AutoRefreshContacts.IsChecked;
                            return;
                        case "3":
                            ZeroPlus.IsChecked = ! ZeroPlus.IsChecked;
                            return;
                        case "4":
                            RusSupport.IsChecked = ! RusSupport.IsChecked;
                            return;
                        case "5":
                            Vibrate.IsChecked = ! Vibrate.IsChecked;
                            return;
                        case "6":
                            ShowPrefixes.IsChecked = ! ShowPrefixes.IsChecked;
                            return;
                    }
                }
            }
            Message.Debug(AppResources.SettingsErrorNoCheckbox);
        }

    }
}

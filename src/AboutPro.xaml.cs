/*
 * Builds a page of localized about text, one TextBlock per resource string, and offers navigation
 * to the Settings page or back. It holds the shared global contacts tree and its own timer. The
 * timer handler checks the tree's initiated flag and returns to the previous page only once the
 * tree reports it is ready.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace ZalvaNor
{
    public partial class AboutPro : PhoneApplicationPage
    {
        ContactsTree m_Tree = ContactsTree.GetGlobalTree();
        System.Windows.Threading.DispatcherTimer m_Timer = new System.Windows.Threading.DispatcherTimer();

        // Constructor
        public AboutPro()
        {
            InitializeComponent();
            ApplicationTitle.Text = AppResources.AboutProAppName;
            PageTitle.Text = AppResources.AboutProPageName;
            StackPanel texts = new StackPanel();
            // The array order sets the top-to-bottom order of the blocks: the title, then four
            // header/body pairs, then headers 5 and 6 with no body after them.
            foreach (string text in new[] { AppResources.AboutProTitle,
                AppResources.AboutProHeader1, AppResources.AboutProMainBody1, AppResources.AboutProHeader2, AppResources.AboutProMainBody2,
                AppResources.AboutProHeader3, AppResources.AboutProMainBody3, AppResources.AboutProHeader4, AppResources.AboutProMainBody4,
                AppResources.AboutProHeader5, AppResources.AboutProHeader6 })
            {
                TextBlock block = new TextBlock();
                block.Text = text;
                texts.Children.Add(block);
            }
            // The panel is filled first and then added once, as a single child of ContentPanel.
            ContentPanel.Children.Add(texts);
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            Uri uri_to_go = new Uri("/ZalvaNor;component/Settings.xaml", UriKind.Relative);
            NavigationService.Navigate(uri_to_go);
        }

        private void Rectangle_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            myToolBox.Vibrate();
            NavigationService.GoBack();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            m_Tree.isTreeInitiated();
        }

        private void StopTimer(object sender, EventArgs e)
        {
            // On each tick this checks the flag, and the timer keeps running while it is false.
            // Once it is true, the timer is stopped first so a later tick cannot hide the progress
            // bar or go back a second time.
            if (m_Tree.isTreeInitiated())
            {
                m_Timer.Stop();
                LoadProgress.Visibility = Visibility.Collapsed;
                NavigationService.GoBack();
            }
        }

    }
}

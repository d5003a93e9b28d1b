// Stand-in for the phone platform (Microsoft.Phone, Microsoft.Devices and the ad control): pages,
// the frame, the application bar and service, the address book and what the phone itself does
// (calls, messages, the store, vibration, ads), which is kept and printed as one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape }

    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;
        internal bool OnBackKeyPress()
        {
            CancelEventArgs args = new CancelEventArgs();
            BackKeyPress?.Invoke(this, args);
            return args.Cancel;
        }
    }

    /// <summary>Shows one page at a time and keeps the pages left behind for Back.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        internal static PhoneApplicationFrame Current;
        readonly Stack<PhoneApplicationPage> m_BackStack = new Stack<PhoneApplicationPage>();
        readonly NavigationService m_Service;

        public PhoneApplicationFrame() { Current = this; m_Service = new NavigationService(this); }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationPage page;
                try
                {
                    page = (PhoneApplicationPage)Activator.CreateInstance(Xaml.ClassOf(source));
                }
                catch (Exception ex)
                {
                    NavigationFailedEventArgs args = new NavigationFailedEventArgs();
                    NavigationFailed?.Invoke(this, args);
                    if (args.Handled) return;
                    throw;
                }
                if (Content is PhoneApplicationPage current) m_BackStack.Push(current);
                Show(page);
            });
            return true;
        }

        public void GoBack()
        {
            if (m_BackStack.Count == 0) throw new InvalidOperationException("Nothing to go back to");
            PhoneApplicationPage page = m_BackStack.Pop();
            Dispatcher.BeginInvoke(() => Show(page));
        }

        /// <summary>The hardware Back key: the page may cancel it; on the first page it closes the app.</summary>
        internal void PressBack()
        {
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page == null || page.OnBackKeyPress()) return;
            if (m_BackStack.Count > 0) GoBack(); else Close();
        }

        internal void Close()
        {
            Show(null);
            PhoneApplicationService.Current.Raise("Closing");
            PhoneHost.Say("app closed");
        }

        /// <summary>
        /// Only Loaded and Unloaded are driven here. The page gets no OnNavigatedTo or
        /// OnNavigatedFrom call, which the phone platform makes on each navigation.
        /// </summary>
        void Show(PhoneApplicationPage page)
        {
            PhoneApplicationPage old = Content as PhoneApplicationPage;
            Content = page;
            if (page != null)
            {
                page.NavigationService = m_Service;
                Navigated?.Invoke(this, new NavigationEventArgs());
            }
            old?.OnUnloaded();
            page?.OnLoaded();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void Raise(string name)
        {
            switch (name)
            {
                case "Launching": Launching?.Invoke(this, new LaunchingEventArgs()); break;
                case "Activated": Activated?.Invoke(this, new ActivatedEventArgs()); break;
                case "Deactivated": Deactivated?.Invoke(this, new DeactivatedEventArgs()); break;
                case "Closing": Closing?.Invoke(this, new ClosingEventArgs()); break;
            }
        }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = new DependencyProperty(typeof(bool));
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        /// <summary>
        /// Any number of buttons is kept here, unlike the platform's application bar, which allows
        /// at most four icon buttons and throws on a fifth.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public ApplicationBarMenuItem(string text) { Text = text; }
        public string Text { get; set; }
        public event EventHandler Click;
        internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications }

    public class PhoneCallTask
    {
        public string DisplayName { get; set; }
        public string PhoneNumber { get; set; }
        public void Show() { PhoneHost.Say("call " + DisplayName + " " + PhoneNumber); }
    }

    public class SmsComposeTask
    {
        public string To { get; set; }
        public void Show() { PhoneHost.Say("sms to " + To); }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public void Show() { PhoneHost.Say("e-mail to " + To + " " + Subject); }
    }

    public class MarketplaceReviewTask
    {
        public void Show() { PhoneHost.Say("store: rate and review"); }
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }
        public void Show() { PhoneHost.Say("store: details of " + ContentType + " " + ContentIdentifier); }
    }
}

namespace Microsoft.Phone.UserData
{
    public enum FilterKind { DisplayName }
    public enum PhoneNumberKind { Mobile, Home, Work, Company, Pager, HomeFax, WorkFax }
    public enum EmailAddressKind { Personal, Work, Other }

    public class ContactPhoneNumber
    {
        public string PhoneNumber { get; set; }
        public PhoneNumberKind Kind { get; set; }
    }

    public class ContactEmailAddress
    {
        public string EmailAddress { get; set; }
        public EmailAddressKind Kind { get; set; }
    }

    public class ContactCompanyInformation
    {
        public string CompanyName { get; set; }
        public string JobTitle { get; set; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }
        public IEnumerable<ContactPhoneNumber> PhoneNumbers { get; set; } = new List<ContactPhoneNumber>();
        public IEnumerable<ContactEmailAddress> EmailAddresses { get; set; } = new List<ContactEmailAddress>();
    }

    public class ContactsSearchEventArgs : EventArgs
    {
        public ContactsSearchEventArgs(IEnumerable<Contact> results, object state) { Results = results; State = state; }
        public IEnumerable<Contact> Results { get; }
        public object State { get; }
    }

    /// <summary>The address book that the host filled (PhoneHost.AddressBook).</summary>
    public class Contacts
    {
        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        /// <summary>Answers on the UI thread with the contacts whose name holds the filter.</summary>
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            Contact[] found;
            lock (PhoneHost.AddressBook)
                found = PhoneHost.AddressBook.Where(c => c.DisplayName.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0).ToArray();
            Dispatcher.UI.BeginInvoke(() => SearchCompleted?.Invoke(this, new ContactsSearchEventArgs(found, state)));
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        /// <summary>
        /// The answer comes from PhoneHost.IsTrial, not from a store licence.
        /// </summary>
        public bool IsTrial() { return PhoneHost.IsTrial; }
    }
}

namespace Microsoft.Phone.Info { internal class Placeholder { } }

namespace Microsoft.Devices
{
    using Microsoft.Phone;

    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();
        /// <summary>
        /// Any duration is accepted here, unlike the platform's VibrateController, which throws for
        /// a duration over five seconds.
        /// </summary>
        public void Start(TimeSpan duration) { PhoneHost.Say("vibrate " + duration.TotalMilliseconds + " ms"); }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    using Microsoft.Phone;

    public class AdControl : Control
    {
        /// <summary>
        /// All three arguments are ignored: no ad is fetched, and isAutoRefreshEnabled has no
        /// effect.
        /// </summary>
        public AdControl(string applicationId, string adUnitId, bool isAutoRefreshEnabled) { }
        internal override void OnParentChanged() { PhoneHost.Say(Parent != null ? "ad shown" : "ad removed"); }
    }
}

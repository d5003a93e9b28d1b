// Stand-in for the phone platform (Silverlight's System.Windows): nothing is drawn; values are
// kept and the events a user's touch would raise are raised by PhoneHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone;

namespace System.Windows
{
    /// <summary>
    /// Imitates the Silverlight types an app uses. Elements keep the values set on them and a
    /// parent link, and their touch events are raised through internal On methods. One Dispatcher
    /// queues work, and nothing runs it until PhoneHost calls RunOne.
    /// </summary>
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    }

    public class Style { }

    public class RoutedEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is dropped, unlike Silverlight, whose args keep it in ExceptionObject;
        /// handlers here can only read and set Handled.
        /// </summary>
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { Handled = handled; }
        public bool Handled { get; set; }
    }

    public class DependencyProperty
    {
        internal DependencyProperty(Type type) { Type = type; }
        internal Type Type { get; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> m_Values = new Dictionary<DependencyProperty, object>();
        public Dispatcher Dispatcher => Dispatcher.UI;
        /// <summary>
        /// Values are only stored: this stub has no GetValue, unlike Silverlight's
        /// DependencyObject, so a value set here cannot be read back through this class.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value) { m_Values[dp] = value; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event EventHandler<Input.MouseButtonEventArgs> MouseLeftButtonDown;
        public event EventHandler<Input.MouseEventArgs> MouseLeave;
        public event EventHandler<Input.GestureEventArgs> Tap;

        internal bool IsTouchable => MouseLeftButtonDown != null || Tap != null;
        internal void OnMouseDown() { MouseLeftButtonDown?.Invoke(this, new Input.MouseButtonEventArgs()); }
        internal void OnMouseLeave() { MouseLeave?.Invoke(this, new Input.MouseEventArgs()); }
        internal void OnTap() { Tap?.Invoke(this, new Input.GestureEventArgs()); }
    }

    public class FrameworkElement : UIElement
    {
        FrameworkElement m_Parent;
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }
        public object Tag { get; set; }
        public object DataContext { get; set; }
        public Thickness Margin { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event EventHandler<RoutedEventArgs> Loaded;
        public event EventHandler<RoutedEventArgs> Unloaded;

        public FrameworkElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; OnParentChanged(); }
        }

        /// <summary>
        /// Only names registered on this very element are found, and Xaml registers a page's names
        /// on its component; Silverlight instead searches the element's whole namescope.
        /// </summary>
        public object FindName(string name) { return Names.TryGetValue(name, out object o) ? o : null; }

        internal virtual void OnParentChanged() { }
        /// <summary>The elements shown inside this one, in the order of the XAML.</summary>
        internal virtual IEnumerable<FrameworkElement> Kids() { yield break; }
        internal void OnLoaded() { Loaded?.Invoke(this, new RoutedEventArgs()); }
        internal void OnUnloaded() { Unloaded?.Invoke(this, new RoutedEventArgs()); }

        internal FrameworkElement Adopt(object child)
        {
            if (child is FrameworkElement fe) fe.Parent = this;
            return child as FrameworkElement;
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement m_Owner;
        internal UIElementCollection(FrameworkElement owner) { m_Owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); m_Owner.Adopt(item); }
        protected override void RemoveItem(int index)
        {
            FrameworkElement item = this[index] as FrameworkElement;
            base.RemoveItem(index);
            if (item != null) item.Parent = null;
        }
    }

    public class ResourceDictionary
    {
        readonly Dictionary<object, object> m_Items = new Dictionary<object, object>();
        public object this[object key]
        {
            get { return m_Items.TryGetValue(key, out object v) ? v : null; }
            set { m_Items[key] = value; }
        }
        public bool Contains(object key) { return m_Items.ContainsKey(key); }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Color white = Color.FromArgb(255, 255, 255, 255), black = Color.FromArgb(255, 0, 0, 0);
            // The theme resources the phone gives every app (dark theme).
            Resources["PhoneForegroundBrush"] = new SolidColorBrush(white);
            Resources["PhoneBackgroundBrush"] = new SolidColorBrush(black);
            Resources["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            Resources["PhoneFontSizeNormal"] = 20.0;
            Resources["PhoneTextNormalStyle"] = new Style();
            Resources["PhoneTextTitle1Style"] = new Style();
            Resources["PhoneTextLargeStyle"] = new Style();
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) { Xaml.Load(component, resourceLocator); }

        internal bool Handle(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Only logs the text and returns at once, unlike Silverlight, whose Show blocks on a modal
        /// box and returns a MessageBoxResult.
        /// </summary>
        public static void Show(string text) { PhoneHost.Say("message: " + text); }
    }

    public static class Clipboard
    {
        static string s_Text;
        public static void SetText(string text) { s_Text = text; PhoneHost.Say("clipboard: " + text); }
        public static bool ContainsText() { return s_Text != null; }
        public static string GetText() { return s_Text; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost { public Settings Settings { get; } = new Settings(); }
    public class Settings { public bool EnableFrameRateCounter { get; set; } }
}

namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's children go to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
    public class GestureEventArgs : RoutedEventArgs { }
    public class KeyEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame m_Frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { m_Frame = frame; }
        public bool Navigate(Uri source) { return m_Frame.Navigate(source); }
        public void GoBack() { m_Frame.GoBack(); }
    }
}

namespace System.Windows.Threading
{
    /// <summary>The one UI thread's queue: the host runs what is queued (PhoneHost.Settle).</summary>
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();
        readonly Queue<Action> m_Queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        /// <summary>
        /// Only queues the action and returns nothing, unlike Silverlight, which returns a
        /// DispatcherOperation and runs its queue by itself; here the work waits for RunOne.
        /// </summary>
        public void BeginInvoke(Action a) { lock (m_Queue) m_Queue.Enqueue(a); }

        /// <summary>Runs one queued item or one due timer tick; false when nothing was due.</summary>
        internal bool RunOne()
        {
            Action a = null;
            lock (m_Queue) if (m_Queue.Count > 0) a = m_Queue.Dequeue();
            if (a == null)
            {
                // A timer ticks only when the queue is empty, and at most one item runs per call.
                DispatcherTimer due = Timers.Find(t => t.Due <= DateTime.Now);
                if (due == null) return false;
                due.Due = DateTime.Now + due.Interval;
                a = due.OnTick;
            }
            try
            {
                a();
            }
            catch (Exception ex) when (Application.Current != null && Application.Current.Handle(ex))
            {
            }
            return true;
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        public void Start() { Due = DateTime.Now + Interval; if (!Dispatcher.UI.Timers.Contains(this)) Dispatcher.UI.Timers.Add(this); }
        public void Stop() { Dispatcher.UI.Timers.Remove(this); }
        internal void OnTick() { Tick?.Invoke(this, EventArgs.Empty); }
    }
}

// Namespaces that the app names in a using but never calls into.
namespace System.Windows.Ink { internal class Placeholder { } }
namespace System.Windows.Media.Animation { internal class Placeholder { } }

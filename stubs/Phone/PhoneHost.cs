// Stand-in for the phone platform: the phone's own part around an app. It holds the address book,
// the store licence and the lines of what the phone did, runs the UI thread's queue, raises what a
// user's touches raise, and tells what the shown page holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;

namespace Microsoft.Phone
{
    public static class PhoneHost
    {
        /// <summary>How long the UI thread must stay idle for the app to count as settled.</summary>
        const int QuietMilliseconds = 200;
        static readonly List<string> s_Lines = new List<string>();

        public static readonly List<Contact> AddressBook = new List<Contact>();

        /// <summary>The store licence: a trial (unpaid). Only a test's own call sets it otherwise.</summary>
        public static bool IsTrial { get; set; } = true;

        static PhoneApplicationFrame Frame => PhoneApplicationFrame.Current;
        static PhoneApplicationPage Page => Frame?.Content as PhoneApplicationPage;

        internal static void Say(string line) { lock (s_Lines) s_Lines.Add(line); }

        /// <summary>Raises Launching and shows the main page of the App just created.</summary>
        public static void Launch()
        {
            Do(() => PhoneApplicationService.Current.Raise("Launching"));
            Do(() => Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative)));
        }

        /// <summary>Closes the running app, if any, as the phone does when the user leaves it.</summary>
        public static void Close() { if (Page != null) Do(() => Frame.Close()); }

        public static void Back() { Do(() => Frame.PressBack()); }
        public static void Deactivate() { Do(() => PhoneApplicationService.Current.Raise("Deactivated")); }
        public static void Activate() { Do(() => PhoneApplicationService.Current.Raise("Activated")); }

        public static void Tap(FrameworkElement target)
        {
            target = Hit(target);
            Do(() => { Press(target); Release(target, true); });
        }

        public static void Hold(FrameworkElement target, int milliseconds)
        {
            target = Hit(target);
            Dispatcher.UI.BeginInvoke(() => Press(target));
            Run(milliseconds);
            Do(() => Release(target, false));
        }

        public static void Type(TextBox box, string text) { Do(() => box.Text = text); }

        /// <summary>Selects the list item that shows this text.</summary>
        public static void Select(string text)
        {
            ListBoxItem item = Up(Find(text)).OfType<ListBoxItem>().FirstOrDefault() ?? throw new ArgumentException(text + " is in no list");
            Do(() => ((ListBox)item.Parent).Select(item));
        }

        /// <summary>Clicks the app bar's button or menu item with this text.</summary>
        public static void ClickBar(string text)
        {
            ApplicationBar bar = Page?.ApplicationBar;
            IEnumerable<object> items = bar == null ? new object[0] : bar.Buttons.Cast<object>().Concat(bar.IsMenuEnabled ? bar.MenuItems.Cast<object>() : new object[0]);
            ApplicationBarMenuItem item = items.OfType<ApplicationBarMenuItem>().FirstOrDefault(i => i.Text == text) ?? throw new ArgumentException("No app bar item " + text);
            Do(item.OnClick);
        }

        /// <summary>Runs the UI thread's queue and timers for this long.</summary>
        public static void Run(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
                if (!Dispatcher.UI.RunOne()) Thread.Sleep(5);
        }

        /// <summary>Runs the queued work until no timer runs and nothing has come for a while.</summary>
        public static void Settle()
        {
            DateTime quiet = DateTime.Now, limit = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < limit)
            {
                if (Dispatcher.UI.RunOne()) quiet = DateTime.Now;
                else if (Dispatcher.UI.Timers.Count == 0 && (DateTime.Now - quiet).TotalMilliseconds > QuietMilliseconds) return;
                else Thread.Sleep(5);
            }
        }

        static void Do(Action action)
        {
            Dispatcher.UI.BeginInvoke(action);
            Settle();
        }

        static IEnumerable<FrameworkElement> Up(FrameworkElement e)
        {
            for (; e != null; e = e.Parent) yield return e;
        }

        /// <summary>The innermost element that a finger on this one touches: its first shown one.</summary>
        static FrameworkElement Hit(FrameworkElement e)
        {
            FrameworkElement inner = e.Kids().FirstOrDefault(k => k.Visibility == Visibility.Visible);
            return inner == null ? e : Hit(inner);
        }

        static void Press(FrameworkElement target)
        {
            foreach (FrameworkElement e in Up(target)) e.OnMouseDown();
            // The list item under the finger is selected (the innermost list only).
            ListBoxItem item = Up(target).OfType<ListBoxItem>().FirstOrDefault();
            if (item != null) ((ListBox)item.Parent).Select(item);
        }

        static void Release(FrameworkElement target, bool tap)
        {
            foreach (FrameworkElement e in Up(target)) e.OnMouseLeave();
            if (!tap) return;
            foreach (FrameworkElement e in Up(target)) e.OnTap();
            Up(target).OfType<ButtonBase>().FirstOrDefault()?.OnClick();
        }

        static IEnumerable<FrameworkElement> Visible(FrameworkElement e)
        {
            if (e.Visibility != Visibility.Visible) yield break;
            yield return e;
            foreach (FrameworkElement kid in e.Kids())
                foreach (FrameworkElement v in Visible(kid)) yield return v;
        }

        static string Label(FrameworkElement e) { return string.IsNullOrEmpty(e.Name) ? e.GetType().Name : e.Name; }

        static string Shown(FrameworkElement e)
        {
            return e is TextBlock t ? t.Text : e is ContentControl c ? c.Content as string : null;
        }

        /// <summary>
        /// The visible element with this x:Name or type ("Name#2" is the second such), else the
        /// lowest one on the page that shows this text.
        /// </summary>
        public static FrameworkElement Find(string what)
        {
            List<FrameworkElement> all = Page == null ? new List<FrameworkElement>() : Visible(Page).ToList();
            string label = what;
            int n = 1, hash = what.LastIndexOf('#');
            if (hash > 0 && int.TryParse(what.Substring(hash + 1), out int k)) { label = what.Substring(0, hash); n = k; }
            return all.Where(e => Label(e) == label).Skip(n - 1).FirstOrDefault()
                ?? all.LastOrDefault(e => Shown(e) == what)
                ?? throw new ArgumentException("Nothing on the page is " + what);
        }

        /// <summary>What the phone did since the last call, then the page as a user sees it.</summary>
        public static string Describe()
        {
            List<string> lines;
            lock (s_Lines) { lines = s_Lines.Select(l => "phone: " + l).ToList(); s_Lines.Clear(); }
            PhoneApplicationPage page = Page;
            if (page == null) return string.Join("\n", lines);
            // Elements with no text are shown by their Find label: Name, Name#2, ...
            Dictionary<FrameworkElement, string> labels = new Dictionary<FrameworkElement, string>();
            foreach (IGrouping<string, FrameworkElement> g in Visible(page).GroupBy(Label))
                foreach (var e in g.Select((e, i) => new { e, i }))
                    labels[e.e] = e.i == 0 ? g.Key : g.Key + "#" + (e.i + 1);
            lines.Add("== " + page.GetType().Name);
            Dump(page, "", labels, lines);
            ApplicationBar bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                lines.Add("app bar: " + string.Join(" | ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => b.Text)));
                if (bar.IsMenuEnabled && bar.MenuItems.Count > 0)
                    lines.Add("menu: " + string.Join(" | ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(b => b.Text)));
            }
            return string.Join("\n", lines);
        }

        static void Dump(FrameworkElement e, string indent, Dictionary<FrameworkElement, string> labels, List<string> lines)
        {
            if (e.Visibility != Visibility.Visible) return;
            string leaf = Leaf(e, labels);
            if (leaf != null)
            {
                if (leaf.Length > 0) lines.Add(indent + leaf);
            }
            else if (e is ListBoxItem)
            {
                // An item on one line; the lists inside it below, indented.
                lines.Add(indent + "- " + string.Join("  ", Leaves(e, labels)));
                foreach (ListBox inner in Lists(e)) Dump(inner, indent + "  ", labels, lines);
            }
            else if (e is UserControl && !(e is Page))
                lines.Add(indent + "[" + string.Join(" ", Leaves(e, labels)) + "]");
            else
                foreach (FrameworkElement kid in e.Kids()) Dump(kid, indent, labels, lines);
        }

        static IEnumerable<string> Leaves(FrameworkElement e, Dictionary<FrameworkElement, string> labels)
        {
            if (e.Visibility != Visibility.Visible || e is ListBox) yield break;
            string leaf = Leaf(e, labels);
            if (leaf != null)
            {
                if (leaf.Length > 0) yield return leaf;
                yield break;
            }
            foreach (FrameworkElement kid in e.Kids())
                foreach (string s in Leaves(kid, labels)) yield return s;
        }

        static IEnumerable<ListBox> Lists(FrameworkElement e)
        {
            foreach (FrameworkElement kid in e.Kids())
                if (kid.Visibility != Visibility.Visible) continue;
                else if (kid is ListBox list) yield return list;
                else foreach (ListBox inner in Lists(kid)) yield return inner;
        }

        /// <summary>One element's text; "" for one that shows nothing, null for a container.</summary>
        static string Leaf(FrameworkElement e, Dictionary<FrameworkElement, string> labels)
        {
            switch (e)
            {
                case TextBlock t: return t.Text.Length == 0 ? "" : t.Text + Tint(t.Foreground);
                case TextBox t: return t.Name + ": [" + t.Text + "]";
                case CheckBox c: return (c.IsChecked == true ? "[x] " : "[ ] ") + c.Content;
                case Button b: return "(" + b.Content + ")";
                case ProgressBar _: return "(progress)";
                case AdControl _: return "(ad)";
                case Image _:
                case Shape _: return e.IsTouchable ? "<" + labels[e] + ">" : "";
                default: return null;
            }
        }

        /// <summary>A text's colour, where it is not the theme's.</summary>
        static string Tint(Brush brush)
        {
            Color theme = ((SolidColorBrush)Application.Current.Resources["PhoneForegroundBrush"]).Color;
            return brush is SolidColorBrush s && !s.Color.Equals(theme) ? " (" + s.Color + ")" : "";
        }
    }
}

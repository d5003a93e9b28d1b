// Stand-in for the phone platform (Silverlight's controls, shapes and media): nothing is drawn;
// each control keeps its values and knows the elements shown inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object m_Content;
        public object Content { get { return m_Content; } set { m_Content = value; Adopt(value); } }
        internal override IEnumerable<FrameworkElement> Kids() { if (m_Content is FrameworkElement fe) yield return fe; }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement m_Content;
        public UIElement Content { get { return m_Content; } set { m_Content = value; Adopt(value); } }
        internal override IEnumerable<FrameworkElement> Kids() { if (m_Content is FrameworkElement fe) yield return fe; }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
        internal override IEnumerable<FrameworkElement> Kids() { return Children.OfType<FrameworkElement>(); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = new DependencyProperty(typeof(int));
        public static readonly DependencyProperty ColumnProperty = new DependencyProperty(typeof(int));
        public static readonly DependencyProperty ColumnSpanProperty = new DependencyProperty(typeof(int));
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public string InputScope { get; set; }
    }

    public class Image : FrameworkElement { }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ScrollViewer : ContentControl { }

    public class ButtonBase : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;
        internal virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class Button : ButtonBase { }

    public class CheckBox : ButtonBase
    {
        bool? m_IsChecked = false;
        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;

        public bool? IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                // Setting null raises no event here, unlike Silverlight, which raises
                // Indeterminate.
                if (m_IsChecked == value) return;
                m_IsChecked = value;
                if (value == true) Checked?.Invoke(this, new RoutedEventArgs());
                if (value == false) Unchecked?.Invoke(this, new RoutedEventArgs());
            }
        }

        internal override void OnClick() { IsChecked = IsChecked != true; base.OnClick(); }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Only the added items are carried, unlike Silverlight's SelectionChangedEventArgs, which
        /// also gives RemovedItems.
        /// </summary>
        public SelectionChangedEventArgs(IList addedItems) { AddedItems = addedItems; }
        public IList AddedItems { get; }
    }

    /// <summary>The tree of one XAML element, built once for each item of a list.</summary>
    public class DataTemplate
    {
        readonly XElement m_Root;
        readonly object m_Component;
        internal DataTemplate(XElement root, object component) { m_Root = root; m_Component = component; }
        internal FrameworkElement LoadContent(object item) { return (FrameworkElement)Xaml.Create(m_Root, m_Component, item); }
    }

    public class ListBoxItem : ContentControl { }

    public class ListBox : Control
    {
        IEnumerable m_ItemsSource;
        DataTemplate m_ItemTemplate;
        int m_SelectedIndex = -1;
        internal readonly List<ListBoxItem> Containers = new List<ListBoxItem>();

        public List<object> Items { get; } = new List<object>();
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// The items are copied once, each time ItemsSource or ItemTemplate is set. Later changes
        /// to an ObservableCollection source are not picked up, unlike Silverlight's ListBox, which
        /// follows INotifyCollectionChanged.
        /// </summary>
        public IEnumerable ItemsSource { get { return m_ItemsSource; } set { m_ItemsSource = value; Refresh(); } }
        public DataTemplate ItemTemplate { get { return m_ItemTemplate; } set { m_ItemTemplate = value; Refresh(); } }

        public int SelectedIndex
        {
            get { return m_SelectedIndex; }
            set
            {
                if (value == m_SelectedIndex) return;
                m_SelectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(value >= 0 ? new[] { Items[value] } : new object[0]));
            }
        }

        /// <summary>What a finger on an item does.</summary>
        internal void Select(ListBoxItem item) { SelectedIndex = Containers.IndexOf(item); }

        void Refresh()
        {
            Items.Clear();
            Containers.Clear();
            m_SelectedIndex = -1;
            if (m_ItemsSource == null) return;
            foreach (object item in m_ItemsSource)
            {
                ListBoxItem container = new ListBoxItem();
                container.Content = m_ItemTemplate != null ? m_ItemTemplate.LoadContent(item) : new TextBlock { Text = item.ToString() };
                container.Parent = this;
                Items.Add(item);
                Containers.Add(container);
            }
        }

        internal override IEnumerable<FrameworkElement> Kids() { return Containers; }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape { }
    public class Ellipse : Shape { }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2"); }
    }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string source) { Source = source; }
        public string Source { get; }
    }
}

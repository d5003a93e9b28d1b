// Stand-in for the phone platform: Application.LoadComponent's XAML reader. It builds the tree of a
// XAML file that is embedded in the app on the component, as the phone does at run time.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Reads a XAML file embedded in an assembly's manifest resources and builds its tree by
    /// reflection. Names in the default namespace map to this stub's public types, and
    /// clr-namespace names map to types in the named assembly. Attributes become x:Name entries,
    /// attached properties, event handlers on the component or plain properties. Child elements go
    /// to the class's content property, and text is converted by Value.
    /// </summary>
    internal static class Xaml
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>The default XAML namespace: the stand-in's public System.Windows types by name.</summary>
        static readonly Collections.Generic.Dictionary<string, Type> s_DefaultTypes = typeof(Xaml).Assembly.GetTypes()
            .Where(t => t.IsPublic && t.Namespace.StartsWith("System.Windows", StringComparison.Ordinal)).ToDictionary(t => t.Name);

        /// <summary>Reads "/Assembly;component/File.xaml", or "/File.xaml" from the app's assembly.</summary>
        internal static XElement Open(Uri uri, out Assembly assembly)
        {
            string path = uri.OriginalString.TrimStart('/');
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            assembly = component < 0 ? Application.Current.GetType().Assembly : Assembly.Load(path.Substring(0, component));
            if (component >= 0) path = path.Substring(component + ";component/".Length);
            using (IO.Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No XAML at " + uri);
                return XDocument.Load(stream).Root;
            }
        }

        /// <summary>The class that a page's XAML names in x:Class.</summary>
        internal static Type ClassOf(Uri uri)
        {
            XElement root = Open(uri, out Assembly assembly);
            return assembly.GetType((string)root.Attribute(X + "Class"), true);
        }

        internal static void Load(object component, Uri uri)
        {
            Apply(component, Open(uri, out _), component, null);
        }

        /// <summary>Builds an element; inside a list's item template, data is the item.</summary>
        internal static object Create(XElement element, object component, object data)
        {
            object obj = Activator.CreateInstance(Resolve(element.Name, component));
            if (data != null && obj is FrameworkElement fe) fe.DataContext = data;
            Apply(obj, element, component, data);
            return obj;
        }

        static Type Resolve(XName name, object component)
        {
            string ns = name.NamespaceName;
            if (!ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                return s_DefaultTypes[name.LocalName];
            string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
            Assembly assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring("assembly=".Length)) : component.GetType().Assembly;
            return assembly.GetType(parts[0] + "." + name.LocalName, true);
        }

        static void Apply(object obj, XElement element, object component, object data)
        {
            Type type = obj.GetType();
            foreach (XAttribute a in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = a.Name.LocalName;
                int dot = name.IndexOf('.');
                if (a.Name.Namespace == X)
                {
                    if (name != "Name") continue;
                    ((FrameworkElement)obj).Name = a.Value;
                    // Names inside an item template are not the page's.
                    if (data == null && component is FrameworkElement scope) scope.Names[a.Value] = obj;
                }
                else if (dot > 0)
                {
                    // An attached property such as Grid.Row.
                    XNamespace ns = a.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : a.Name.Namespace;
                    Type owner = Resolve(ns + name.Substring(0, dot), component);
                    DependencyProperty dp = (DependencyProperty)owner.GetField(name.Substring(dot + 1) + "Property").GetValue(null);
                    ((DependencyObject)obj).SetValue(dp, Value(a.Value, dp.Type, data));
                }
                else if (type.GetEvent(name) is EventInfo ev)
                {
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, component, a.Value));
                }
                else
                {
                    PropertyInfo p = type.GetProperty(name) ?? throw new InvalidOperationException(type.Name + " has no " + name);
                    p.SetValue(obj, Value(a.Value, p.PropertyType, data));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot > 0)
                    Put(obj, name.Substring(dot + 1), child.Elements(), component, data);
                else
                    Put(obj, type.GetCustomAttribute<ContentPropertyAttribute>(true).Name, new[] { child }, component, data);
            }
        }

        /// <summary>Sets a property to child elements, or adds them where it holds a list.</summary>
        static void Put(object obj, string property, Collections.Generic.IEnumerable<XElement> children, object component, object data)
        {
            PropertyInfo p = obj.GetType().GetProperty(property);
            foreach (XElement child in children)
            {
                if (p.PropertyType == typeof(DataTemplate))
                    p.SetValue(obj, new DataTemplate(child.Elements().Single(), component));
                else if (p.GetValue(obj) is IList list)
                    list.Add(Create(child, component, data));
                else
                    p.SetValue(obj, Create(child, component, data));
            }
        }

        static object Value(string text, Type type, object data)
        {
            // Only the application's resources are searched, unlike Silverlight, which first looks
            // through the resources of the element and the elements above it.
            if (text.StartsWith("{StaticResource ", StringComparison.Ordinal))
                return Application.Current.Resources[text.Substring(16).TrimEnd('}')];
            // The binding is read once, when the element is built, from the template's item, and
            // is never updated afterwards, unlike a Silverlight Binding. Outside an item template,
            // data is null.
            if (text.StartsWith("{Binding ", StringComparison.Ordinal))
            {
                object value = data.GetType().GetProperty(text.Substring(9).TrimEnd('}')).GetValue(data);
                return type == typeof(string) ? value?.ToString() : value;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(FontFamily)) return new FontFamily(text);
            if (type == typeof(Thickness))
            {
                double[] n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return GridLength.Auto;
                if (!text.EndsWith("*", StringComparison.Ordinal)) return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
                return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            if (typeof(Brush).IsAssignableFrom(type))
            {
                Drawing.Color c = text.StartsWith("#", StringComparison.Ordinal)
                    ? Drawing.Color.FromArgb((int)(Convert.ToUInt32(text.Substring(1), 16) | (text.Length == 7 ? 0xFF000000 : 0)))
                    : Drawing.Color.FromName(text);
                return new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

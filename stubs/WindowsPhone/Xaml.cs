// Stand-in for the phone's XAML loader: builds the element tree of a page or of the application from
// its embedded XAML. What the stand-in types lack (styles, margins, grid rows...) is skipped.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Presentation = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes" };

        internal static XElement Read(Assembly assembly, string path)
        {
            string name = assembly.GetManifestResourceNames().First(n => n.EndsWith("." + path.Replace('/', '.')));
            using (var stream = assembly.GetManifestResourceStream(name))
                return XElement.Load(stream);
        }

        static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] spaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : Presentation;
            return spaces.Select(s => typeof(Xaml).Assembly.GetType(s + "." + name.LocalName)).FirstOrDefault(t => t != null);
        }

        /// <summary>Makes the object of an element; root receives the events, item is a row's data.</summary>
        internal static object Build(XElement element, object root, object item)
        {
            Type type = TypeOf(element.Name);
            if (type == typeof(DataTemplate))
                return new DataTemplate { Content = element.Elements().First(), Root = root };
            // An element of an unknown type gives null and is dropped here, where the phone's XAML
            // parser throws.
            if (type == null)
                return null;
            object o = Activator.CreateInstance(type);
            Fill(o, element, root, item);
            return o;
        }

        internal static void Fill(object o, XElement element, object root, object item)
        {
            foreach (XAttribute a in element.Attributes())
            {
                string name = a.Name == X + "Name" ? "Name" : a.Name.Namespace == XNamespace.None ? a.Name.LocalName : ".", value = a.Value;
                // Attached properties set as attributes, such as Grid.Row, are skipped here, where
                // the phone's XAML sets them.
                if (name.Contains("."))
                    continue;
                // A Binding becomes the row item's value as a string and is set once, where a XAML
                // Binding stays live; other markup extensions, such as StaticResource, are skipped
                // here.
                if (value.StartsWith("{Binding"))
                    value = Bind(value, item);
                else if (value.StartsWith("{"))
                    continue;
                EventInfo ev = o.GetType().GetEvent(name);
                PropertyInfo p = o.GetType().GetProperty(name);
                if (ev != null)
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root,
                        root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
                else if (p != null && p.CanWrite)
                    p.SetValue(o, Convert(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
            }
            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    object value = Build(child, root, item);
                    if (o is ApplicationBar && value != null)
                        ((ApplicationBar)o).Buttons.Add(value);
                    else if (o is FrameworkElement && value is FrameworkElement)
                        ((FrameworkElement)o).Add((FrameworkElement)value);
                    continue;
                }
                // A property element: a property of o, or an attached property set through its owner.
                PropertyInfo p = o.GetType().GetProperty(local.Substring(dot + 1));
                MethodInfo attach = TypeOf(child.Name.Namespace + local.Substring(0, dot))?.GetMethod("Set" + local.Substring(dot + 1));
                foreach (object value in child.Elements().Select(c => Build(c, root, item)).Where(v => v != null))
                {
                    if (attach != null)
                        attach.Invoke(null, new[] { o, value });
                    else if (p != null && p.CanWrite)
                        p.SetValue(o, value);
                    else if (p?.GetValue(o) is IList list)
                        list.Add(value);
                }
            }
        }

        static object Convert(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            return type == typeof(object) ? value : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>{Binding Path, StringFormat=...}: the item's value, formatted.</summary>
        static string Bind(string binding, object item)
        {
            string[] parts = binding.Substring(8, binding.Length - 9).Split(new[] { ',' }, 2);
            string path = parts[0].Trim().Replace("Path=", "");
            object value = item?.GetType().GetProperty(path)?.GetValue(item);
            if (parts.Length == 1)
                return System.Convert.ToString(value);
            string format = parts[1].Substring(parts[1].IndexOf('=') + 1).Replace("\\", "").Trim('\'', ' ');
            return string.Format(format.Contains("{") ? format : "{0:" + format + "}", value);
        }
    }
}

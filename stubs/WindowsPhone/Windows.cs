// Stand-in for the phone's Silverlight runtime (System.Windows and its namespaces): the types and
// members that the app uses, doing what the phone does with them. Not the real runtime.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Controls;
using WindowsPhone;

namespace System.Windows
{
    /// <summary>
    /// Elements form a plain tree of Children with Parent links that the host reads and drives
    /// directly; nothing is laid out or drawn, and DependencyObject is empty, so every property is
    /// a plain field with no change notification.
    /// </summary>
    public class Application
    {
        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            Xaml.Fill(component, Xaml.Read(component.GetType().Assembly, path.Substring(path.IndexOf(";component/") + 11)), component, null);
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(exception, false);
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event EventHandler<Input.GestureEventArgs> Tap;

        internal bool HasTap
        {
            get { return Tap != null; }
        }

        internal void RaiseTap()
        {
            Tap?.Invoke(this, new Input.GestureEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        internal readonly List<FrameworkElement> Children = new List<FrameworkElement>();

        public string Name { get; set; }
        public DependencyObject Parent { get; internal set; }

        public object DataContext
        {
            get { return dataContext ?? (Parent as FrameworkElement)?.DataContext; }
            set { dataContext = value; }
        }

        public object FindName(string name)
        {
            return Descendants().FirstOrDefault(e => e.Name == name);
        }

        internal IEnumerable<FrameworkElement> Descendants()
        {
            return Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));
        }

        internal void Add(FrameworkElement child)
        {
            child.Parent = this;
            Children.Add(child);
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    /// <summary>Shows the box on the host's screen; an OK/Cancel box reads the user's answer.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            PhoneHost.Out.WriteLine("[" + caption + "] " + messageBoxText);
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            PhoneHost.Out.WriteLine("ok / cancel?");
            return (PhoneHost.In.ReadLine() ?? "").Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        internal static Control Focused;

        public bool Focus()
        {
            Focused = this;
            return true;
        }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public event Input.KeyEventHandler KeyDown;
        public event Input.KeyEventHandler KeyUp;

        internal void RaiseKey(bool down, Input.Key key)
        {
            (down ? KeyDown : KeyUp)?.Invoke(this, new Input.KeyEventArgs(key));
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class Button : Control
    {
        public object Content { get; set; }
    }

    public class CheckBox : Control
    {
        public bool? IsChecked { get; set; } = false;
    }

    public class AutoCompleteBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Panel : FrameworkElement
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
    }

    public class ScrollViewer : Control
    {
    }

    /// <summary>Holds the XAML of one row; the list builds a row of it per item.</summary>
    public class DataTemplate
    {
        internal Xml.Linq.XElement Content;
        internal object Root;
    }

    /// <summary>Takes its items at once and makes one row per item, with the item as DataContext.</summary>
    public class ListBox : Control
    {
        IEnumerable itemsSource;

        public object SelectedItem { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // The items are copied once and rows are made from that copy, so items added to an
                // observable source later get no row, unlike the phone's ListBox, which follows
                // collection changes.
                itemsSource = value?.Cast<object>().ToList();
                Children.Clear();
                SelectedItem = null;
                foreach (object item in itemsSource ?? new object[0])
                {
                    var row = ItemTemplate == null ? new TextBlock { Text = item.ToString() } : (FrameworkElement)Xaml.Build(ItemTemplate.Content, ItemTemplate.Root, item);
                    row.DataContext = item;
                    Add(row);
                }
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public enum Key
    {
        None,
        Enter,
        Unknown
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            // The logical Parent is returned, so walking up from a row reaches the ListBox
            // directly, where the phone's visual tree puts a ListBoxItem and its presenter in
            // between.
            return (reference as FrameworkElement)?.Parent;
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Navigation
{
    /// <summary>The frame's journal: Navigate makes a new page, GoBack returns to the page before.</summary>
    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;
        internal readonly List<PhoneApplicationPage> Pages = new List<PhoneApplicationPage>();
        internal int Navigations;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return Pages.Count > 1; }
        }

        /// <summary>
        /// The page is built, its query read and OnNavigatedTo called before this returns true; on
        /// the phone Navigate only starts the navigation and the page arrives later.
        /// </summary>
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            PhoneApplicationPage page;
            try
            {
                Reflection.Assembly app = Application.Current.GetType().Assembly;
                string cls = (string)Xaml.Read(app, parts[0].TrimStart('/')).Attribute(Xaml.X + "Class");
                page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType(cls, true));
            }
            catch (Exception ex)
            {
                if (frame.RaiseNavigationFailed(new NavigationFailedEventArgs(source, ex)))
                    return false;
                throw;
            }
            page.NavigationService = this;
            foreach (string pair in parts.Skip(1).SelectMany(q => q.Split('&')))
            {
                string[] kv = pair.Split('=');
                page.NavigationContext.QueryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            Pages.Add(page);
            Arrive(source);
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("No entries in back stack");
            Pages.RemoveAt(Pages.Count - 1);
            // Going back gives NavigationEventArgs a null Uri, where the phone passes the URI of
            // the page returned to.
            Arrive(null);
        }

        void Arrive(Uri source)
        {
            Navigations++;
            PhoneApplicationPage page = Pages.Last();
            var e = new NavigationEventArgs(page, source);
            page.OnNavigatedTo(e);
            frame.RaiseNavigated(e);
        }
    }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; }
        public Uri Uri { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
}

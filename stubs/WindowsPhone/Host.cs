// Stand-in for the phone itself: starts an app's dll as the phone does (its Application, Launching,
// the start page of WMAppManifest.xml), takes the user's touch and typing as commands, one a line,
// and prints the screen after each:
//   type NAME TEXT | enter NAME | check NAME | tap BUTTON TEXT | tap LIST N [WORD] | hold LIST N ITEM | back
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    /// <summary>
    /// Run reads the start page from the manifest, raises Launching and navigates there, then
    /// applies each command to the page on top of the frame's journal and prints it; Guard hands
    /// any exception to Application.UnhandledException and ends the run when no handler marks it
    /// handled. Deactivated and Activated are never raised, so the app is never tombstoned as on
    /// the phone.
    /// </summary>
    public static class PhoneHost
    {
        internal static TextReader In = Console.In;
        internal static TextWriter Out = Console.Out;

        public static void Main(string[] args)
        {
            Run(Assembly.LoadFrom(args[0]), Console.In, Console.Out);
        }

        /// <summary>Runs the app of the assembly on the commands of input until it closes.</summary>
        public static void Run(Assembly assembly, TextReader input, TextWriter output)
        {
            In = input;
            Out = output;
            string folder = Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
            string start = (string)XElement.Load(Path.Combine(folder, "WMAppManifest.xml"))
                .Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
            var app = (Application)Activator.CreateInstance(assembly.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
            var frame = PhoneApplicationFrame.Last;
            bool closed = false, ended = !Guard(app, () =>
            {
                PhoneApplicationService.Current?.RaiseLaunching();
                frame.Service.Navigate(new Uri("/" + start, UriKind.Relative));
                Print(frame.Service.Pages.Last());
            });
            for (string line; !ended && !closed && (line = In.ReadLine()) != null; )
            {
                if (line.Trim() == "")
                    continue;
                Out.WriteLine("> " + line);
                ended = !Guard(app, () => closed = !Command(frame, line.Trim().Split(' ')));
                if (!ended && !closed)
                    Print(frame.Service.Pages.Last());
            }
            if (!ended)
                PhoneApplicationService.Current?.RaiseClosing();
            Out.WriteLine("(app closed)");
        }

        /// <summary>Runs a step; false when an exception out of it ended the app.</summary>
        static bool Guard(Application app, Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException)
                    ex = ex.InnerException;
                if (!app.RaiseUnhandledException(ex))
                {
                    Out.WriteLine("unhandled exception, the app ends: " + ex.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>Does one command on the page shown; false when the back key closed the app.</summary>
        static bool Command(PhoneApplicationFrame frame, string[] words)
        {
            var page = frame.Service.Pages.Last();
            object named = words.Length > 1 ? page.FindName(words[1]) : null;
            var list = named as ListBox;
            int n = 0;
            bool inList = list != null && words.Length > 2 && int.TryParse(words[2], out n) && n >= 1 && n <= list.Children.Count;
            FrameworkElement row = inList ? list.Children[n - 1] : null;
            string text = string.Join(" ", words.Skip(inList ? 3 : words[0] == "tap" ? 1 : 2));
            var button = page.ApplicationBar?.Buttons.Cast<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == text);
            FrameworkElement target = row == null ? null : text == ""
                ? new[] { row }.Concat(row.Descendants()).FirstOrDefault(e => e.HasTap)
                : row.Descendants().FirstOrDefault(e => Text(e) == text || e.Name == text || e.GetType().Name == text);
            var menuItem = row?.Descendants().OfType<MenuItem>().FirstOrDefault(m => (string)m.Header == text);
            var picker = named as DatePicker;
            DateTime date;
            switch (words[0])
            {
                case "type" when picker != null && DateTime.TryParseExact(text, picker.ValueStringFormat.Substring(3).TrimEnd('}'), CultureInfo.CurrentCulture, DateTimeStyles.None, out date):
                    picker.Value = date;
                    break;
                case "type" when named is AutoCompleteBox:
                    ((AutoCompleteBox)named).Text = text;
                    break;
                case "type" when named is TextBox:
                    ((TextBox)named).Text = text;
                    ((TextBox)named).RaiseKey(false, Key.Unknown);
                    break;
                case "enter" when named is TextBox:
                    ((TextBox)named).RaiseKey(true, Key.Enter);
                    break;
                case "check" when named is CheckBox:
                    ((CheckBox)named).IsChecked = ((CheckBox)named).IsChecked != true;
                    break;
                case "tap" when button != null:
                    button.RaiseClick();
                    break;
                case "tap" when target != null:
                    // The row is selected first; the tap then rises from the element through the row.
                    list.SelectedItem = row.DataContext;
                    // Each element from the target up to the list gets its own new
                    // GestureEventArgs, which has no Handled here, so no handler can stop the tap
                    // rising as it can on the phone; the list itself gets none.
                    for (; target != list; target = (FrameworkElement)target.Parent)
                        target.RaiseTap();
                    break;
                case "hold" when menuItem != null:
                    menuItem.RaiseClick();
                    break;
                case "back":
                    // The page's own handling first; if it neither cancelled nor navigated, the frame goes back.
                    int before = frame.Service.Navigations;
                    var e = new CancelEventArgs();
                    page.OnBackKeyPress(e);
                    if (e.Cancel || frame.Service.Navigations != before)
                        break;
                    if (!frame.Service.CanGoBack)
                        return false;
                    frame.Service.GoBack();
                    break;
                default:
                    Out.WriteLine("nothing on this page answers that");
                    break;
            }
            return true;
        }

        static string Text(FrameworkElement e)
        {
            return (e as TextBlock)?.Text ?? (e as Button)?.Content?.ToString();
        }

        /// <summary>Visible texts, inputs as NAME: value (the focused one marked *), list rows, the app bar.</summary>
        static void Print(FrameworkElement e)
        {
            if (e.Visibility == Visibility.Collapsed || e is ContextMenu)
                return;
            var picker = e as DatePicker;
            string value = (e as TextBox)?.Text ?? (e as AutoCompleteBox)?.Text
                ?? (picker != null ? string.Format(picker.ValueStringFormat, picker.Value) : null)
                ?? ((e as CheckBox)?.IsChecked == true ? "[x]" : e is CheckBox ? "[ ]" : null);
            if (value != null)
                Out.WriteLine(e.Name + (Control.Focused == e ? "*" : "") + ": " + value);
            else if (e is ListBox)
            {
                Out.WriteLine(e.Name + ":");
                for (int i = 0; i < e.Children.Count; i++)
                    Out.WriteLine("  " + (i + 1) + ". " + string.Join(" | ", e.Children[i].Descendants().Select(Text).Where(t => !string.IsNullOrEmpty(t))));
            }
            else if (!string.IsNullOrEmpty(Text(e)))
                Out.WriteLine(Text(e));
            else
                e.Children.ForEach(Print);
            var bar = (e as PhoneApplicationPage)?.ApplicationBar;
            if (bar != null)
                Out.WriteLine(string.Join(" ", bar.Buttons.Cast<ApplicationBarIconButton>().Select(b => "[" + b.Text + "]")));
        }
    }
}

// Stand-in for the phone's own types (Microsoft.Phone and the phone toolkit): the page, the frame, the
// application bar, the application service and the dialer, as the app uses them. Not the real phone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Neither page nor frame draws anything: the frame's NavigationService keeps the pages, and
    /// events here fire only through the internal Raise methods, so Activated and Deactivated never
    /// fire.
    /// </summary>
    public class PhoneApplicationPage : Control
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; } = new NavigationContext();
        public ApplicationBar ApplicationBar { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    /// <summary>The last frame made is the app's frame, the one the host navigates.</summary>
    public class PhoneApplicationFrame : FrameworkElement
    {
        internal static PhoneApplicationFrame Last;
        internal readonly NavigationService Service;

        public PhoneApplicationFrame()
        {
            Service = new NavigationService(this);
            Last = this;
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        internal void RaiseNavigated(NavigationEventArgs e)
        {
            Navigated?.Invoke(this, e);
        }

        internal bool RaiseNavigationFailed(NavigationFailedEventArgs e)
        {
            NavigationFailed?.Invoke(this, e);
            return e.Handled;
        }
    }

    public class DatePicker : Control
    {
        public DateTime? Value { get; set; }
        public string ValueStringFormat { get; set; } = "{0:d}";
    }

    public class ContextMenu : FrameworkElement
    {
    }

    public class MenuItem : FrameworkElement
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public static class ContextMenuService
    {
        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            // The menu is kept as one of the element's children, where the toolkit keeps it in an
            // attached property; the first ContextMenu child is returned.
            return ((FrameworkElement)element).Children.Find(c => c is ContextMenu) as ContextMenu;
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            ((FrameworkElement)element).Add(value);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }
        public Uri IconUri { get; set; }
        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public PhoneApplicationService()
        {
            Current = this;
        }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public static class SystemTray
    {
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>The dialer: says whom it would call.</summary>
    public class PhoneCallTask
    {
        public string DisplayName { get; set; }
        public string PhoneNumber { get; set; }

        public void Show()
        {
            PhoneHost.Out.WriteLine("dialer: call " + DisplayName + " at " + PhoneNumber + "?");
        }
    }
}

// Stand-in for the Windows Phone platform (Microsoft.Phone.Controls with the toolkit's ContextMenu and
// GestureListener, .Shell, .Tasks, .Marketplace): only the members that miNotes' code and XAML use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Here the values are plain 0 to 5, with no None. The platform's enum has None and bit values,
    /// with LandscapeLeft carrying the Landscape bit, so an "&amp; Landscape" test gives other
    /// results here.
    /// </summary>
    public enum PageOrientation
    {
        Portrait,
        PortraitUp,
        PortraitDown,
        Landscape,
        LandscapeLeft,
        LandscapeRight
    }

    public enum SupportedPageOrientation
    {
        PortraitOrLandscape
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; internal set; }
    }

    public class PhoneApplicationPage : UserControl
    {
        internal bool Shown;

        public IDictionary<string, object> State { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        /// <summary>
        /// This is a PhoneApplicationFrame here; the platform's page gives a NavigationService
        /// object.
        /// </summary>
        public PhoneApplicationFrame NavigationService { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }
        public PageOrientation Orientation { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void NavigatedTo()
        {
            OnNavigatedTo(new NavigationEventArgs());
        }

        internal void NavigatedFrom()
        {
            OnNavigatedFrom(new NavigationEventArgs());
        }

        internal void BackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }

        internal void Rotate(PageOrientation orientation)
        {
            // Turns the page whatever SupportedOrientations holds, while on the platform a page
            // turns only to orientations it supports.
            Orientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs { Orientation = orientation });
        }
    }

    /// <summary>
    /// Navigates by the XAML's path ("/NoteEdit.xaml?selectedIndex=2") and keeps the back stack with
    /// its pages and their State.
    /// </summary>
    public class PhoneApplicationFrame : FrameworkElement
    {
        class Entry
        {
            public Uri Uri;
            public PhoneApplicationPage Page;
            public readonly Dictionary<string, object> State = new Dictionary<string, object>();
        }

        readonly List<Entry> journal = new List<Entry>();

        internal PhoneApplicationPage Page
        {
            get { return journal.Last().Page; }
        }

        public bool CanGoBack
        {
            get { return journal.Count > 1; }
        }

        public bool Navigate(Uri source)
        {
            // Navigation ends inside this call, with OnNavigatedFrom and OnNavigatedTo already
            // run; the platform's frame navigates asynchronously.
            if (journal.Count > 0)
            {
                Leave();
            }
            journal.Add(new Entry { Uri = source });
            Show();
            return true;
        }

        public void GoBack()
        {
            Leave();
            journal.RemoveAt(journal.Count - 1);
            Show();
        }

        internal void Leave()
        {
            Page.NavigatedFrom();
            Page.Shown = false;
            FocusManager.Focused = null;
        }

        /// <summary>
        /// Tombstoning: the pages are dropped, their State is kept.
        /// </summary>
        internal void Deactivate()
        {
            Leave();
            // Only the pages go; the Application object and static fields such as App's view model
            // stay. On the platform, tombstoning ends the process, so those start empty and the
            // App constructor runs again.
            foreach (Entry entry in journal)
            {
                entry.Page = null;
            }
        }

        /// <summary>
        /// Shows the current entry's page, built again (with its kept State) when it was dropped.
        /// </summary>
        internal void Show()
        {
            Entry entry = journal.Last();
            if (entry.Page == null)
            {
                string[] path = entry.Uri.OriginalString.TrimStart('/').Split('?');
                var app = Application.Current.GetType().Assembly;
                XElement xaml = XElement.Load(app.GetManifestResourceStream(path[0]));
                Type type = app.GetType(xaml.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")).Value);
                entry.Page = (PhoneApplicationPage)Activator.CreateInstance(type);
                entry.Page.State = entry.State;
                entry.Page.NavigationService = this;
                entry.Page.NavigationContext = new NavigationContext();
                foreach (string[] pair in path.Skip(1).SelectMany(query => query.Split('&')).Select(pair => pair.Split('=')))
                {
                    entry.Page.NavigationContext.QueryString[pair[0]] = Uri.UnescapeDataString(pair[1]);
                }
            }
            Page.NavigatedTo();
            Page.Shown = true;
            Page.RaiseLoaded();
        }
    }

    // The toolkit's context menu and gesture listener.

    public class ContextMenu : ItemsControl
    {
    }

    public class MenuItem : ButtonBase
    {
        public object Header { get; set; }
    }

    public static class ContextMenuService
    {
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            ((FrameworkElement)element).ContextMenu = value;
            value.Parent = (FrameworkElement)element;
        }
    }

    public class FlickGestureEventArgs : EventArgs
    {
        public double HorizontalVelocity { get; internal set; }
    }

    public class GestureListener
    {
        public event EventHandler<FlickGestureEventArgs> Flick;

        internal void RaiseFlick(double horizontalVelocity)
        {
            Flick?.Invoke(this, new FlickGestureEventArgs { HorizontalVelocity = horizontalVelocity });
        }
    }

    public static class GestureService
    {
        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            ((FrameworkElement)obj).GestureListener = value;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        /// <summary>
        /// Takes any number of buttons, while the platform's bar allows at most four icon buttons.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The app's lifetime: Launching when the phone starts it, Activated when it comes back from
    /// tombstoning.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        internal static PhoneApplicationService Current { get; private set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    // Each task hands what it would open to the phone, which shows it and comes back to the app.

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            WindowsPhone.Phone.Current.Open("e-mail to: " + To + " | subject: " + Subject + " | body: " + Body);
        }
    }

    public class SmsComposeTask
    {
        public string Body { get; set; }

        public void Show()
        {
            WindowsPhone.Phone.Current.Open("SMS: " + Body);
        }
    }

    public class MarketplaceDetailTask
    {
        public void Show()
        {
            WindowsPhone.Phone.Current.Open("store page: " + Application.Current.GetType().Assembly.GetName().Name);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>
    /// The app is not bought: IsTrial() answers true. Only a test's own call may set Bought.
    /// </summary>
    public class LicenseInformation
    {
        internal static bool Bought;

        public bool IsTrial()
        {
            return !Bought;
        }
    }
}

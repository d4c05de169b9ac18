// Stand-in for the Windows Phone device: starts an app at the start page of its manifest and plays
// the phone's user (taps, typing, the back key, flicks, rotation, tombstoning, coming back from a
// task), running the dispatcher queue after each input. The console in stubs/Phone and the tests both
// drive it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public class Phone
    {
        internal static Phone Current;
        ContextMenu openMenu;

        /// <summary>
        /// What the phone showed outside the app: message boxes and the tasks handed to it.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        public Action<string> Showing = shown => { };

        /// <summary>
        /// The user's answer to a message box.
        /// </summary>
        public Func<MessageBoxResult> Answer = () => MessageBoxResult.OK;

        public bool Closed { get; internal set; }

        public PhoneApplicationPage Page
        {
            get { return Frame.Page; }
        }

        PhoneApplicationFrame Frame
        {
            get { return (PhoneApplicationFrame)Application.Current.RootVisual; }
        }

        /// <summary>
        /// Starts the app's Application class and shows the start page of its Properties/WMAppManifest.xml.
        /// </summary>
        public void Start(Assembly app)
        {
            Current = this;
            FocusManager.Focused = null;
            Popup.Opened.Clear();
            Activator.CreateInstance(app.GetTypes().First(type => type.IsSubclassOf(typeof(Application))));
            PhoneApplicationService.Current.RaiseLaunching();
            XElement manifest = XElement.Load(app.GetManifestResourceStream("WMAppManifest.xml"));
            string start = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            Frame.Navigate(new Uri("/" + start, UriKind.Relative));
            RunQueue();
        }

        /// <summary>
        /// Taps an open context menu's item, a named element, an app bar button or menu item, or a
        /// visible element with that text.
        /// </summary>
        public void Tap(string target)
        {
            ContextMenu menu = openMenu;
            openMenu = null;
            object found = menu?.Items.Cast<MenuItem>().FirstOrDefault(item => (string)item.Header == target)
                ?? Page.FindName(target)
                ?? (object)AppBar().FirstOrDefault(item => item.Text == target)
                ?? Page.Tree().FirstOrDefault(e => e.IsVisible && PlainText(e) == target);
            Press(found ?? throw new InvalidOperationException("nothing to tap: " + target));
            RunQueue();
        }

        /// <summary>
        /// Taps the button of item <paramref name="number"/> (from 1) of a list.
        /// </summary>
        public void TapItem(string list, int number)
        {
            Press(Item(list, number).Tree().OfType<ButtonBase>().First());
            RunQueue();
        }

        /// <summary>
        /// Holds item <paramref name="number"/> of a list: its context menu opens.
        /// </summary>
        public void Hold(string list, int number)
        {
            openMenu = Item(list, number).Tree().First(e => e.ContextMenu != null).ContextMenu;
        }

        public void Type(string name, string text)
        {
            var box = (TextBox)Page.FindName(name);
            box.Focus();
            box.Text = text;
            box.RaiseKeyUp(Key.Unknown);
            RunQueue();
        }

        /// <summary>
        /// The back key: closes an open context menu, else asks the page, then goes back or closes the app.
        /// </summary>
        public void Back()
        {
            if (openMenu != null)
            {
                openMenu = null;
                return;
            }
            var e = new CancelEventArgs();
            Page.BackKeyPress(e);
            if (!e.Cancel)
            {
                if (Frame.CanGoBack)
                {
                    Frame.GoBack();
                }
                else
                {
                    Closed = true;
                }
            }
            RunQueue();
        }

        public void Flick(double horizontalVelocity)
        {
            Page.Tree().First(e => e.GestureListener != null).GestureListener.RaiseFlick(horizontalVelocity);
            RunQueue();
        }

        public void Rotate(PageOrientation orientation)
        {
            Page.Rotate(orientation);
            RunQueue();
        }

        /// <summary>
        /// The app is deactivated and its pages dropped, then activated: the current page is built again.
        /// </summary>
        public void Tombstone()
        {
            Frame.Deactivate();
            PhoneApplicationService.Current.RaiseActivated();
            Frame.Show();
            RunQueue();
        }

        /// <summary>
        /// Lets background work finish, then runs the queue.
        /// </summary>
        public void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            RunQueue();
        }

        void RunQueue()
        {
            Dispatcher.Current.Run();
        }

        /// <summary>
        /// The page's name, the visible texts in tree order (named ones with their name, bold runs in
        /// *), list items numbered, the app bar, open popups and an open context menu.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder("== " + Page.GetType().Name + " ==\n");
            Print(Page, screen);
            if (AppBar().Any())
            {
                screen.AppendLine(string.Join(" ", AppBar().Select(item => "[" + item.Text + (item.IsEnabled ? "" : " (disabled)") + "]")));
            }
            foreach (Popup popup in Popup.Opened)
            {
                screen.AppendLine("popup: " + popup.Child.GetType().Name);
            }
            if (openMenu != null)
            {
                screen.AppendLine("context menu: " + string.Join(" | ", openMenu.Items.Cast<MenuItem>().Select(item => item.Header)));
            }
            return screen.ToString();
        }

        internal void Show(string shown)
        {
            Shown.Add(shown);
            Showing(shown);
        }

        /// <summary>
        /// A task shows what it opens and takes the user out of the app, which stays in memory; when
        /// the queue runs, the user comes back to the same page.
        /// </summary>
        internal void Open(string task)
        {
            Show(task);
            Dispatcher.Current.BeginInvoke(() =>
            {
                Frame.Leave();
                Frame.Show();
            });
        }

        internal MessageBoxResult Ask(string caption, string text, MessageBoxButton button)
        {
            Show("message box: " + caption.Trim() + ": " + text.Trim() + (button == MessageBoxButton.OK ? " [ok]" : " [ok/cancel]"));
            MessageBoxResult answer = Answer();
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : answer;
        }

        IEnumerable<ApplicationBarMenuItem> AppBar()
        {
            ApplicationBar bar = Page.ApplicationBar;
            return bar != null && bar.IsVisible ? bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()) : new ApplicationBarMenuItem[0];
        }

        FrameworkElement Item(string list, int number)
        {
            return ((ItemsControl)Page.FindName(list)).Items[number - 1];
        }

        void Press(object target)
        {
            if (target is ApplicationBarMenuItem item)
            {
                if (!AppBar().Contains(item) || !item.IsEnabled)
                {
                    throw new InvalidOperationException(item.Text + " is not enabled");
                }
                item.RaiseClick();
            }
            else if (!((FrameworkElement)target).IsVisible)
            {
                throw new InvalidOperationException(((FrameworkElement)target).Name + " is not visible");
            }
            else if (target is TextBox box)
            {
                box.Focus();
            }
            else if (target is ButtonBase button)
            {
                button.RaiseClick();
            }
            else
            {
                // The tap goes up to the first element that handles it.
                for (var element = (FrameworkElement)target; element != null && !element.RaiseMouseLeftButtonUp(); element = element.Parent)
                {
                }
            }
        }

        static void Print(FrameworkElement element, StringBuilder screen)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return;
            }
            if (element is ItemsControl list)
            {
                for (int i = 0; i < list.Items.Count; i++)
                {
                    screen.AppendLine((i + 1) + ". " + string.Join(" | ", list.Items[i].Tree().Where(e => e.IsVisible).Select(Text).Where(text => text != null)));
                }
                return;
            }
            string shown = Text(element);
            if (shown != null)
            {
                screen.AppendLine((string.IsNullOrEmpty(element.Name) ? "" : element.Name + ": ") + shown);
            }
            foreach (FrameworkElement child in element.VisualChildren)
            {
                Print(child, screen);
            }
        }

        static string Text(FrameworkElement element)
        {
            if (element is TextBox box)
            {
                return "[" + box.Text + "]";
            }
            if (element is TextBlock block)
            {
                return PlainText(block) == "" ? null : string.Concat(block.Inlines.Select(run => run.FontWeight.Equals(FontWeights.Bold) ? "*" + run.Text + "*" : run.Text)).Trim();
            }
            return PlainText(element);
        }

        static string PlainText(FrameworkElement element)
        {
            return (element as TextBlock)?.Text.Trim() ?? ((element as ButtonBase)?.Content as string)?.Trim();
        }
    }
}

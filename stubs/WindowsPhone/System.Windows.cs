// Stand-in for the Windows Phone platform (System.Windows): only the members that miNotes' code and
// XAML use. It draws nothing, lays out nothing, applies no style and animates no value.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using WindowsPhone;

namespace System.Windows
{
    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }
    }

    public class FrameworkElement : DependencyObject
    {
        object dataContext;
        bool hasDataContext;
        internal FrameworkElement Parent;
        internal Dictionary<string, object> NameScope;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal ContextMenu ContextMenu;
        internal GestureListener GestureListener;

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Height { get; set; }
        public Visibility Visibility { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event RoutedEventHandler Loaded;
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonUp;

        /// <summary>
        /// The element's own DataContext, else its parent's. Setting it evaluates the bindings below.
        /// </summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent?.DataContext; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                UpdateBindings();
            }
        }

        /// <summary>
        /// Looks in the name scope of the XAML that the element came from.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            NameScope?.TryGetValue(name, out found);
            return found;
        }

        internal virtual IEnumerable<FrameworkElement> VisualChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        /// <summary>
        /// The element and all elements below it, in tree order.
        /// </summary>
        internal IEnumerable<FrameworkElement> Tree()
        {
            return new[] { this }.Concat(VisualChildren.ToList().SelectMany(child => child.Tree()));
        }

        internal bool IsVisible
        {
            get { return Visibility == Visibility.Visible && (Parent == null || Parent.IsVisible); }
        }

        /// <summary>
        /// True when the element is in the page that the phone shows.
        /// </summary>
        internal bool IsShown
        {
            get { return Parent == null ? (this as PhoneApplicationPage)?.Shown == true : Parent.IsShown; }
        }

        internal void UpdateBindings()
        {
            foreach (Binding binding in Bindings)
            {
                binding.Apply(this);
            }
            foreach (FrameworkElement child in VisualChildren.Where(child => !child.hasDataContext).ToList())
            {
                child.UpdateBindings();
            }
        }

        internal void RaiseLoaded()
        {
            foreach (FrameworkElement element in Tree().ToList())
            {
                element.Loaded?.Invoke(element, new RoutedEventArgs());
            }
        }

        internal bool RaiseMouseLeftButtonUp()
        {
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs());
            return MouseLeftButtonUp != null;
        }
    }

    /// <summary>
    /// Children that know their parent, for DataContext, resources and the tree.
    /// </summary>
    public class UIElementCollection : Collection<FrameworkElement>
    {
        readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, FrameworkElement item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public FrameworkElement RootVisual { get; set; }

        public void Terminate()
        {
            Phone.Current.Closed = true;
        }

        /// <summary>
        /// Loads the XAML that the build step embedded ("/Assembly;component/Page.xaml") into the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            string resource = path.Substring(path.IndexOf("component/") + "component/".Length);
            XamlLoader.Load(component, XElement.Load(component.GetType().Assembly.GetManifestResourceStream(resource)));
        }
    }

    /// <summary>
    /// Keeps the XAML of an item template; each item gets a tree of its own.
    /// </summary>
    public class DataTemplate
    {
        internal XElement Content;
        internal object Root;
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    /// <summary>
    /// The stand-in lays out nothing, so "Auto" and star sizes are kept as 0.
    /// </summary>
    public struct GridLength
    {
        public GridLength(double pixels)
        {
            Value = pixels;
        }

        public double Value { get; }
    }

    public struct FontWeight
    {
        internal int Weight;
    }

    public static class FontWeights
    {
        public static readonly FontWeight Bold = new FontWeight { Weight = 700 };
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        OK,
        Cancel
    }

    /// <summary>
    /// Asks the phone's user, who answers OK or Cancel.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Phone.Current.Ask(caption, messageBoxText, button);
        }
    }
}

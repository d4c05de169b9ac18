// Stand-in for the Windows Phone platform (System.Windows.Controls, .Primitives and .Data): only the
// members that miNotes' code and XAML use. It draws nothing and lays out nothing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Brush Foreground { get; set; }
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>
        /// Moves the focus here: LostFocus on the control that had it, then GotFocus.
        /// </summary>
        public bool Focus()
        {
            Control old = FocusManager.Focused;
            if (old != this)
            {
                FocusManager.Focused = this;
                old?.LostFocus?.Invoke(old, new RoutedEventArgs());
                GotFocus?.Invoke(this, new RoutedEventArgs());
            }
            // Always true, even for a collapsed control; the platform's Focus returns false and
            // moves nothing when the control cannot take focus.
            return true;
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return Children; }
        }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class StackPanel : Panel
    {
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Image : FrameworkElement
    {
    }

    /// <summary>
    /// Its Text is the text of its runs; setting Text replaces them with one run.
    /// </summary>
    public class TextBlock : FrameworkElement
    {
        public List<Run> Inlines { get; } = new List<Run>();

        public string Text
        {
            get { return string.Concat(Inlines.Select(run => run.Text)); }
            set
            {
                Inlines.Clear();
                Inlines.Add(new Run { Text = value });
            }
        }
    }

    public class TextBox : Control
    {
        string text = "";

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<KeyEventArgs> KeyUp;

        public string Text
        {
            get { return text; }
            set
            {
                if ((value ?? "") != text)
                {
                    text = value ?? "";
                    TextChanged?.Invoke(this, new TextChangedEventArgs());
                }
            }
        }

        internal void RaiseKeyUp(Key key)
        {
            KeyUp?.Invoke(this, new KeyEventArgs { Key = key });
        }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value is FrameworkElement element)
                {
                    element.Parent = this;
                }
            }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return content is FrameworkElement element ? new[] { element } : new FrameworkElement[0]; }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }

        public void ScrollToVerticalOffset(double offset)
        {
            // Any offset is kept as given; the platform's ScrollViewer clamps it to the scrollable
            // range and applies it after layout.
            VerticalOffset = offset;
        }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    /// <summary>
    /// Builds one item from ItemTemplate for each element of ItemsSource, and builds them again when
    /// the source changes.
    /// </summary>
    public class ItemsControl : Control
    {
        IEnumerable itemsSource;

        public ItemsControl()
        {
            Items = new UIElementCollection(this);
        }

        /// <summary>
        /// Holds the built containers, while with ItemsSource set the platform's Items holds the
        /// data items themselves.
        /// </summary>
        public UIElementCollection Items { get; }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= BuildItems;
                }
                itemsSource = value;
                if (value is INotifyCollectionChanged changing)
                {
                    changing.CollectionChanged += BuildItems;
                }
                BuildItems(null, null);
            }
        }

        void BuildItems(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each change rebuilds every container, so none keeps its state; the platform's
            // control adds or removes only the changed items' containers.
            Items.Clear();
            foreach (object item in itemsSource ?? new object[0])
            {
                FrameworkElement container = XamlLoader.Build(ItemTemplate, this);
                Items.Add(container);
                container.DataContext = item;
                if (IsShown)
                {
                    container.RaiseLoaded();
                }
            }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return Items; }
        }
    }

    public class ListBox : ItemsControl
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// Shown over the page while open; the phone lists the open popups.
    /// </summary>
    public class Popup : FrameworkElement
    {
        internal static readonly List<Popup> Opened = new List<Popup>();
        FrameworkElement child;

        public FrameworkElement Child
        {
            get { return child; }
            set
            {
                child = value;
                child.Parent = this;
            }
        }

        public bool IsOpen
        {
            get { return Opened.Contains(this); }
            set
            {
                Opened.Remove(this);
                if (value)
                {
                    Opened.Add(this);
                }
            }
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// A one-way binding of a property to a path of the element's DataContext.
    /// </summary>
    internal class Binding
    {
        internal PropertyInfo Property;
        internal string Path;
        internal IValueConverter Converter;
        internal object ConverterParameter;

        internal void Apply(FrameworkElement target)
        {
            object source = target.DataContext;
            object value = null;
            if (source != null)
            {
                // Path is taken as one property name, and a missing property throws here; the
                // platform's binding follows dotted paths and leaves a failed path without an
                // exception.
                value = Path == null ? source : source.GetType().GetProperty(Path).GetValue(source);
                if (Converter != null)
                {
                    value = Converter.Convert(value, Property.PropertyType, ConverterParameter, CultureInfo.CurrentCulture);
                }
            }
            Property.SetValue(target, value);
        }
    }
}

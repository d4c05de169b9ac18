// Stand-in for the Windows Phone platform (System.Windows.Media, .Animation, .Documents, .Input,
// .Navigation and .Threading): only the members that miNotes' code and XAML use. Nothing is drawn and
// no value is animated.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Animates nothing: Begin() only queues Completed on the dispatcher.
    /// </summary>
    public class Storyboard
    {
        public event EventHandler Completed;

        public void Begin()
        {
            Threading.Dispatcher.Current.BeginInvoke(() => Completed?.Invoke(this, EventArgs.Empty));
        }
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
        public string Text { get; set; }
        public FontWeight FontWeight { get; set; }
        public Brush Foreground { get; set; }
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        Unknown
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
    }

    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }

    public static class FocusManager
    {
        internal static Control Focused;

        public static object GetFocusedElement()
        {
            return Focused;
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The one queue of work for the UI thread; the phone runs it after each input.
    /// </summary>
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public void BeginInvoke(Action action)
        {
            queue.Enqueue(action);
        }

        internal void Run()
        {
            while (queue.TryDequeue(out Action action))
            {
                action();
            }
        }
    }
}

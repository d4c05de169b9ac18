using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace miNotes
{
    /// <summary>
    /// Keeps controls' values in a page's State across tombstoning. The keys are built from the
    /// control's name.
    /// </summary>
    public static class StateUtils
    {
        public static void PreserveState(IDictionary<string, object> state, TextBox textBox)
        {
            state[textBox.Name + "_Text"] = textBox.Text;
        }

        /// <summary>
        /// Sets the kept text, or <paramref name="defaultValue"/> when nothing was kept.
        /// </summary>
        public static void RestoreState(IDictionary<string, object> state, TextBox textBox, string defaultValue)
        {
            object text;
            textBox.Text = state.TryGetValue(textBox.Name + "_Text", out text) ? (string)text : defaultValue;
        }

        public static void PreserveState(IDictionary<string, object> state, ScrollViewer scrollViewer)
        {
            state[scrollViewer.Name + "_VerticalOffset"] = scrollViewer.VerticalOffset;
        }

        public static void RestoreState(IDictionary<string, object> state, ScrollViewer scrollViewer)
        {
            object offset;
            if (state.TryGetValue(scrollViewer.Name + "_VerticalOffset", out offset))
            {
                scrollViewer.ScrollToVerticalOffset((double)offset);
            }
        }

        /// <summary>
        /// Keeps the name of the focused control when the element's FindName finds it.
        /// </summary>
        public static void PreserveFocusState(IDictionary<string, object> state, FrameworkElement parent)
        {
            Control focused = FocusManager.GetFocusedElement() as Control;
            if (focused != null && parent.FindName(focused.Name) == focused)
            {
                state[parent.Name + "_FocusedControlName"] = focused.Name;
            }
            else
            {
                state.Remove(parent.Name + "_FocusedControlName");
            }
        }

        public static void RestoreFocusState(IDictionary<string, object> state, FrameworkElement parent)
        {
            object name;
            if (state.TryGetValue(parent.Name + "_FocusedControlName", out name))
            {
                Control focused = parent.FindName((string)name) as Control;
                if (focused != null)
                {
                    focused.Focus();
                }
            }
        }
    }
}

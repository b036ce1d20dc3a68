/*
 * Attached property for Calendar controls that, when true, releases mouse capture held by the
 * calendar as soon as a mouse button goes down on it. The next press then reaches whatever element
 * is under the pointer rather than the calendar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Core.Shared.Presentation.Behavior
{
    public static class CalendarBehavior
    {
        public static readonly DependencyProperty SingleClickDeFocusProperty =
            DependencyProperty.RegisterAttached("SingleClickDeFocus", typeof(bool),
                                                typeof(CalendarBehavior),
                                                new FrameworkPropertyMetadata(false, SingleClickDeFocusChanged));

        public static bool GetSingleClickDeFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SingleClickDeFocusProperty);
        }

        public static void SetSingleClickDeFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SingleClickDeFocusProperty, value);
        }

        private static void SingleClickDeFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any other element type the value is stored but has no effect.
            if (d is Calendar c)
            {
                // The handler is hooked when the property becomes true and unhooked when it
                // becomes false.
                if ((bool)e.NewValue) c.PreviewMouseDown += OnPreviewMouseDown;
                else c.PreviewMouseDown -= OnPreviewMouseDown;
            }
        }

        private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
        {
            // Only capture owned by the Calendar or one of its CalendarItem parts is released. The
            // event is not marked handled, so the calendar still processes the press.
            if (Mouse.Captured is Calendar || Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
    }
}

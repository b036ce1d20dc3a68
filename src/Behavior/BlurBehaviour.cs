/*
 * Attached property that, when set true on a UI element, blurs the element while it is disabled
 * and removes the blur once it is enabled again. The change callback subscribes to
 * IsEnabledChanged and applies the current state at once. Every later state change goes through
 * one helper that sets or clears the element's Effect.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace Core.Shared.Presentation.Behavior
{
    public static class BlurBehaviour
    {
        public static readonly DependencyProperty BlurWhenDisabledProperty = DependencyProperty.RegisterAttached(
            "BlurWhenDisabled",
            typeof(bool),
            typeof(BlurBehaviour),
            new UIPropertyMetadata(false, OnBlurWhenDisabledChanged));

        public static bool GetBlurWhenDisabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(BlurWhenDisabledProperty);
        }

        public static void SetBlurWhenDisabled(DependencyObject obj, bool value)
        {
            obj.SetValue(BlurWhenDisabledProperty, value);
        }

        private static void OnBlurWhenDisabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (UIElement)d;
            // The callback runs only when the value actually changes, so the handler is never
            // attached twice. The current state is applied here because IsEnabledChanged reports
            // only later changes.
            if ((bool)e.NewValue)
            {
                frameworkElement.IsEnabledChanged += OnIsEnabledChanged;
                HandleEnabledChanged(frameworkElement, !frameworkElement.IsEnabled);
            }
            else
            {
                frameworkElement.IsEnabledChanged -= OnIsEnabledChanged;
                // Turning the behaviour off clears Effect outright, whatever the element's enabled
                // state.
                HandleEnabledChanged(frameworkElement, false);
            }
        }

        private static void OnIsEnabledChanged(object sender,
                                               DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var frameworkElement = (UIElement)sender;
            HandleEnabledChanged(frameworkElement, !frameworkElement.IsEnabled);
        }

        private static void HandleEnabledChanged(UIElement frameworkElement, bool applyBlur)
        {
            frameworkElement.Effect = applyBlur ? new BlurEffect {Radius = 3} : null;
        }
    }
}

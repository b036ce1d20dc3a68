/*
 * Converts a double to text in the current culture and back, and remembers the last text the user
 * typed so it is shown unchanged instead of being reformatted. The UpdateOnLostFocus attached
 * property names a dependency property on an element. When that element loses focus, the
 * remembered text is cleared and the binding is refreshed, so the normally formatted value
 * appears.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Core.Shared.Presentation.Converters
{
    public sealed class DoubleConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// The attached value is itself a DependencyProperty, for example the property a text box
        /// binds, whose binding expression is looked up on lost focus.
        /// </summary>
        public static readonly DependencyProperty UpdateOnLostFocusProperty =
            DependencyProperty.RegisterAttached("UpdateOnLostFocus", typeof(DependencyProperty), typeof(DoubleConverter), new UIPropertyMetadata(null, UpdateOnLostFocusChanged));

        public static DependencyProperty GetUpdateOnLostFocus(DependencyObject obj)
        {
            return (DependencyProperty)obj.GetValue(UpdateOnLostFocusProperty);
        }

        public static void SetUpdateOnLostFocus(DependencyObject obj, DependencyProperty value)
        {
            obj.SetValue(UpdateOnLostFocusProperty, value);
        }

        private string UserString { get; set; }

        /// <summary>
        /// Value of the last successful parse; only a binding whose value it is shows UserString,
        /// so other bindings sharing this converter keep their own values.
        /// </summary>
        private double UserValue { get; set; }

        #endregion

        #region Helpers

        /// <summary>
        /// Subscribing for the new value and then unsubscribing for the old one leaves exactly one
        /// handler when one non-null property replaces another.
        /// </summary>
        private static void UpdateOnLostFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue != null)
            {
                element.LostFocus += OnLostFocus;
            }

            if (e.OldValue != null)
            {
                element.LostFocus -= OnLostFocus;
            }
        }

        private static void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (FrameworkElement)sender;

            var beforeFocusBindingExpression = textBox.GetBindingExpression(GetUpdateOnLostFocus(textBox));

            // Elements whose binding uses another converter, or no binding at all, are left
            // untouched.
            if (beforeFocusBindingExpression?.ParentBinding.Converter is not DoubleConverter updateLostFocus)
            {
                return;
            }

            // Clearing the text first makes the following UpdateTarget go through the formatting
            // path of Convert.
            updateLostFocus.UserString = null;

            beforeFocusBindingExpression.UpdateTarget();
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: the user types "2.50", ConvertBack stores "2.50" and 2.5, and the source
            // write-back calls Convert with 2.5, which returns "2.50" rather than "2.5".
            if (UserString != null && value is double shown && shown.Equals(UserValue))
            {
                return UserString;
            }

            double target;

            if (value is double)
            {
                target = (double)value;
            }
            else
            {
                // Any non-double value, including null, is shown as an empty string.
                return string.Empty;
            }

            return string.Format(CultureInfo.CurrentCulture, "{0}", target);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var target = value.ToString();

            // NumberStyles.Number accepts signs, decimal points and group separators but not
            // exponents; unparsable text returns null and leaves the remembered text unchanged.
            if (!double.TryParse(target, NumberStyles.Number, CultureInfo.CurrentCulture, out var userValue))
            {
                return null;
            }

            // Both values are stored together, so the remembered text is only shown when the
            // source value equals the number it parsed to.
            UserString = target;
            UserValue = userValue;

            return userValue;
        }

        #endregion
    }
}

/*
 * Provides a ShowToolTipWhenTrimmed attached property for AccessText and TextBlock elements.
 * Turning it on subscribes SizeChanged and TargetUpdated; each event re-measures the element's
 * text with FormattedText using the element's own font settings and the UI DPI scale. If the text
 * does not wrap and the measured size exceeds the element's actual size, the tooltip is bound
 * one-way to the element's Text; otherwise any tooltip binding is cleared.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Core.Shared.Utilities.Extensions;
using Core.Shared.Utilities.Global;

namespace Core.Shared.Presentation.Extensions
{
    public static class TextExtension
    {
        public static readonly DependencyProperty ShowToolTipWhenTrimmedProperty =
                DependencyProperty.RegisterAttached("ShowToolTipWhenTrimmed",
                    typeof(bool),
                    typeof(TextExtension),
                    new FrameworkPropertyMetadata(false, OnShowToolTipWhenTrimmedChanged));

        public static bool GetShowToolTipWhenTrimmed(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(ShowToolTipWhenTrimmedProperty);
        }

        public static void SetShowToolTipWhenTrimmed(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(ShowToolTipWhenTrimmedProperty, value);
        }

        /// <summary>
        /// Handlers are added only on a false-to-true change and removed only on true-to-false, so
        /// repeated sets never stack them; non-FrameworkElement targets are ignored.
        /// </summary>
        private static void OnShowToolTipWhenTrimmedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = dependencyObject as FrameworkElement;
            if (frameworkElement == null)
                return;

            var oldValue = (bool)e.OldValue;
            var newValue = (bool)frameworkElement.GetValue(ShowToolTipWhenTrimmedProperty);
            if (oldValue && !newValue)
            {
                frameworkElement.SizeChanged -= OnSizeChanged;
                frameworkElement.TargetUpdated -= OnTargetUpdated;
            }
            else if (newValue && !oldValue)
            {
                frameworkElement.SizeChanged += OnSizeChanged;
                // TargetUpdated is raised only for bindings that set NotifyOnTargetUpdated, so
                // re-checking after text changes depends on that flag.
                frameworkElement.TargetUpdated += OnTargetUpdated;
            }
        }

        private static void OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
                return;

            UpdateToolTip(frameworkElement);
        }

        private static void OnSizeChanged(object sender, EventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
                return;

            UpdateToolTip(frameworkElement);
        }

        /// <summary>
        /// Text comes from AccessText or TextBlock only; other element types leave it null.
        /// </summary>
        private static void UpdateToolTip(FrameworkElement frameworkElement)
        {
            String trimmedText = null;

            var accessText = frameworkElement as AccessText;
            if (accessText != null)
            {
                // Every '_' and '&' is removed before measuring, so those characters add no width.
                trimmedText = accessText.Text;
                trimmedText = trimmedText.Replace("_", String.Empty);
                trimmedText = trimmedText.Replace("&", String.Empty);
            }
            else
            {
                var textBlock = frameworkElement as TextBlock;
                if (textBlock != null)
                {
                    trimmedText = textBlock.Text;
                }
            }

            var fontFamily = (FontFamily)frameworkElement.GetValue(TextBlock.FontFamilyProperty);
            var fontStyle = (FontStyle)frameworkElement.GetValue(TextBlock.FontStyleProperty);
            var fontWeight = (FontWeight)frameworkElement.GetValue(TextBlock.FontWeightProperty);
            var fontStretch = (FontStretch)frameworkElement.GetValue(TextBlock.FontStretchProperty);
            var fontSize = (double)frameworkElement.GetValue(TextBlock.FontSizeProperty);
            var foreground = (Brush)frameworkElement.GetValue(TextBlock.ForegroundProperty);
            var textFormattingMode = (TextFormattingMode)frameworkElement.GetValue(TextOptions.TextFormattingModeProperty);

            var formattedText = new FormattedText(
                trimmedText,
                Thread.CurrentThread.CurrentCulture,
                frameworkElement.FlowDirection,
                new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                fontSize,
                foreground,
                new NumberSubstitution(NumberCultureSource.Text, CultureInfo.CurrentUICulture, NumberSubstitutionMethod.AsCulture),
                textFormattingMode,
                GlobalShortcut.UISettings?.DpiScaleFactor.X ?? 1);

            var textWrapping = (TextWrapping)frameworkElement.GetValue(TextBlock.TextWrappingProperty);
            // Measured sizes are truncated to whole numbers before comparing. Example: ActualWidth
            // 120 with measured width 130.7 compares 120 < 130, so the tooltip is bound;
            // ActualWidth 130.4 with measured 130.9 compares 130.4 < 130, which is false.
            if (textWrapping == TextWrapping.NoWrap && (frameworkElement.ActualWidth < (Int32)formattedText.Width || frameworkElement.ActualHeight < (Int32)formattedText.Height))
            {
                // Binding to Text rather than copying it keeps the tooltip current when the text
                // later changes.
                var toolTipBinding = new Binding("Text")
                {
                    Source = frameworkElement,
                    Mode = BindingMode.OneWay,
                };
                frameworkElement.SetBinding(FrameworkElement.ToolTipProperty, toolTipBinding);
            }
            else
            {
                // Wrapping text, or text that fits, has any earlier tooltip binding removed.
                BindingOperations.ClearBinding(frameworkElement, FrameworkElement.ToolTipProperty);
            }
        }
    }
}

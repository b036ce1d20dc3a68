/*
 * Caps a TextBlock's height at a chosen number of lines through the attached MaxLines property.
 * Setting it multiplies an estimated line height by the count plus half a line and writes the
 * result to MaxHeight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Core.Shared.Presentation.Behavior
{
	public class NumLinesBehaviour
	{
		public static readonly DependencyProperty MaxLinesProperty = DependencyProperty.RegisterAttached("MaxLines", typeof(int), 
			typeof(NumLinesBehaviour), new PropertyMetadata(0, OnMaxLinesPropertyChangedCallback));
		
		public static void SetMaxLines(DependencyObject element, int value)
		{
			element.SetValue(MaxLinesProperty, value);
		}

		public static int GetMaxLines(DependencyObject element)
		{
			return (int)element.GetValue(MaxLinesProperty);
		}
		
		private static void OnMaxLinesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is TextBlock tb)
			{
				// Example: LineSpacing 1.2 at font size 14 gives a line height of ceiling(16.8) =
				// 17, so MaxLines 3 yields 17 × 3.5 = 59.5. Only a MaxLines change reruns this, so
				// a later font change leaves the old height.
				tb.MaxHeight = GetLineHeight(tb) * (GetMaxLines(tb) + 0.5);
			}
		}

		private static double GetLineHeight(DependencyObject textBlock)
		{
			var ff = (FontFamily)textBlock.GetValue(TextBlock.FontFamilyProperty);
			var fontSize = (double)textBlock.GetValue(TextElement.FontSizeProperty);
			return Math.Ceiling(ff.LineSpacing * fontSize);
		}
	}
}

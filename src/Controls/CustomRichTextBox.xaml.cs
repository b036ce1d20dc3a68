/*
 * Rich text box that renders a plain string containing simple markup for links, bold tooltip
 * labels and bold labels with image tooltips. Setting CustomText rebuilds the whole Document: a
 * scanner finds the earliest complete tag after the current position, emits the text before it,
 * turns the tag into an inline, and repeats, with leftover text appended at the end. Wrapping is
 * controlled through page width, either automatic or the measured width of the text so no line
 * breaks. Measuring rebuilds the document's text and per-run formatting by walking its Runs and
 * Paragraphs in order. The selected text is mirrored into SelectedText.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Smart;
using Core.Shared.Utilities.Log;
using LogExtensions = Core.Shared.Interfaces.Log.LogExtensions;

namespace Core.Shared.Presentation.Controls
{
    public class CustomRichTextBox : RichTextBox
    {
        /// <summary>
        /// The validate callback rejects null, so setting CustomText to null throws instead of
        /// clearing. An empty string yields an empty document.
        /// </summary>
        public static readonly DependencyProperty CustomTextProperty =
            DependencyProperty.Register("CustomText", typeof(string), typeof(CustomRichTextBox),
                new PropertyMetadata(string.Empty, CustomTextChangedCallback), CustomTextValidateCallback);

        /// <summary>
        /// Milliseconds each tooltip stays open. It is read only while the document is being built,
        /// so a change takes effect at the next CustomText change.
        /// </summary>
        public static readonly DependencyProperty ToolTipShowDurationProperty =
            DependencyProperty.Register("ToolTipShowDuration", typeof(int), typeof(CustomRichTextBox),
                new PropertyMetadata(5000));

        /// <summary>
        /// Passed to FormattedText as pixels per device-independent pixel when the unwrapped width
        /// is measured.
        /// </summary>
        public static readonly DependencyProperty DpiScaleFactorProperty =
            DependencyProperty.Register("DpiScaleFactor", typeof(double), typeof(CustomRichTextBox),
                new PropertyMetadata(1.0));

        /// <summary>
        /// Output only: overwritten with Selection.Text on every selection change, so a value
        /// written from outside is replaced at the next selection.
        /// </summary>
        public static readonly DependencyProperty SelectedTextProperty =
            DependencyProperty.Register("SelectedText", typeof(string), typeof(CustomRichTextBox),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Applied to the current Document when it changes, and again whenever GetCustomDocument
        /// builds a new document, so WrapText and CustomText can be set in either order.
        /// </summary>
        public static readonly DependencyProperty WrapTextProperty =
            DependencyProperty.Register("WrapText", typeof(bool), typeof(CustomRichTextBox),
                new PropertyMetadata(false, WrapTextChangedCallback));

        private static ILog Log { get; } = LogFactory.GetLog(typeof(CustomRichTextBox));

        public CustomRichTextBox()
        {
            SelectionChanged += OnSelectionChanged;
        }


        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectedText = Selection.Text;
        }

        private static bool CustomTextValidateCallback(object value)
        {
            return value != null;
        }

        public string CustomText
        {
            get => (string)GetValue(CustomTextProperty);
            set => SetValue(CustomTextProperty, value);
        }

        public int ToolTipShowDuration
        {
            get => (int)GetValue(ToolTipShowDurationProperty);
            set => SetValue(ToolTipShowDurationProperty, value);
        }

        public double DpiScaleFactor
        {
            get => (double)GetValue(DpiScaleFactorProperty);
            set => SetValue(DpiScaleFactorProperty, value);
        }

        public string SelectedText
        {
            get => (string)GetValue(SelectedTextProperty);
            set => SetValue(SelectedTextProperty, value);
        }

        public bool WrapText
        {
            get => (bool)GetValue(WrapTextProperty);
            set => SetValue(WrapTextProperty, value);
        }

        private static void CustomTextChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var customRichTextBox = (CustomRichTextBox)obj;
            customRichTextBox.Document = customRichTextBox.GetCustomDocument((string)e.NewValue);
        }

        private static void WrapTextChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var customRichTextBox = (CustomRichTextBox)obj;

            var document = customRichTextBox.Document;
            WrapDocument((bool)e.NewValue, document, customRichTextBox.DpiScaleFactor);
        }

        /// <summary>
        /// A NaN page width lets text wrap to the viewport. Otherwise the page is as wide as the
        /// widest formatted line plus 20 units, so lines never break.
        /// </summary>
        private static void WrapDocument(bool wrapText, FlowDocument document, double dpiScaleFactor)
        {
            document.PageWidth = wrapText
                                     ? double.NaN
                                     : GetFormattedText(document, dpiScaleFactor).WidthIncludingTrailingWhitespace + 20;
        }

        /// <summary>
        /// One parsed tag. ItemStart is the index of its opening tag and NewOffset the index just
        /// past its closing tag, where scanning resumes. Value is the attribute text and
        /// Description the text between the tags.
        /// </summary>
        private class EncodedItemDetails
        {
            public EmbeddedItemType Type { get; set; }
            public string Description { get; set; }
            public string Value { get; set; }
            public int ItemStart { get; set; }
            public int NewOffset { get; set; }
        }

        private FlowDocument GetCustomDocument(string text)
        {
            var flowDocument = new FlowDocument();
            // Empty input returns a blank document without applying the wrap setting.
            if (string.IsNullOrEmpty(text))
            {
                return flowDocument;
            }

            var paragraph = new Paragraph {Margin = new Thickness(0.0)};

            var position = 0;
            // A tag missing any of its three parts is never found, so its text stays literal. The
            // loop ends once no kind has a complete tag after position.
            EncodedItemDetails encodedItemDetails;
            // From the current position, whichever link, tooltip or image tag starts first is
            // taken.
            while ((encodedItemDetails = new[] { GetLink(text, position), GetToolTip(text, position), GetImage(text, position) }
                       .Where(x => x != null).OrderBy(x => x.ItemStart).FirstOrDefault()) != null)
            {
                // Add text before tag
                var sectionOneText = text.Substring(position, encodedItemDetails.ItemStart - position);
                // For A <tooltip value="v">d</tooltip>B, ItemStart is 2, so "A " is emitted first
                // and position jumps to NewOffset 32, leaving "B" for the tail.
                position = encodedItemDetails.NewOffset;

                if (!string.IsNullOrEmpty(sectionOneText))
                {
                    paragraph.Inlines.Add(sectionOneText);
                }

                switch (encodedItemDetails.Type)
                {
                    case EmbeddedItemType.Link:
                        AddLinkContent(encodedItemDetails, paragraph);
                        break;
                    case EmbeddedItemType.ToolTip:
                        AddToolTipContent(encodedItemDetails, paragraph);
                        break;
                    case EmbeddedItemType.Image:
                        AddImageContent(encodedItemDetails, paragraph);
                        break;
                }
            }
            // Text after the last complete tag, including any unmatched markup, is appended as
            // plain text.
            if (position < text.Length)
            {
                paragraph.Inlines.Add(text.Substring(position));
            }

            flowDocument.Blocks.Add(paragraph);

            // Width is measured only once the paragraph is in the document, because
            // GetFormattedText reads the document's own runs.
            WrapDocument(WrapText, flowDocument, DpiScaleFactor);
            return flowDocument;
        }

        private static void AddLinkContent(EncodedItemDetails encodedItemDetails, Paragraph para)
        {
            Uri uri = null;

            try
            {
                // Relative or malformed values make the Uri constructor throw. The failure is
                // logged and the description falls back to plain text.
                uri = new Uri(encodedItemDetails.Value);
            }
            catch (Exception e)
            {
                Log.WriteWarning(
                    $"Can not construct uri from {encodedItemDetails.Value}{Environment.NewLine}{e}");
            }

            if (uri != null)
            {
                var hyperlink = new Hyperlink
                    {
                        IsEnabled = true,
                        ToolTip = encodedItemDetails.Value,
                        NavigateUri = uri
                    };

                hyperlink.Inlines.Add(encodedItemDetails.Description);

                // Clicking the link hands the URI string to Process.Start.
                hyperlink.RequestNavigate += (s, args) => System.Diagnostics.Process.Start(args.Uri.ToString());

                para.Inlines.Add(hyperlink);
            }
            else
            {
                para.Inlines.Add(encodedItemDetails.Description);
            }
        }

        private void AddToolTipContent(EncodedItemDetails encodedItemDetails, Paragraph para)
        {
            // Tooltip tags show the description in bold, with the raw value as the tooltip text.
            var run = new Run(encodedItemDetails.Description)
                          {
                              FontWeight = FontWeights.Bold,
                              ToolTip = encodedItemDetails.Value
                          };
            ToolTipService.SetShowDuration(run, ToolTipShowDuration);
            para.Inlines.Add(run);
        }

        private void AddImageContent(EncodedItemDetails encodedItemDetails, Paragraph para)
        {
            BitmapImage bitmapImage;
            try
            {
                // Errors raised while building the URI or initialising the bitmap are logged, and
                // the description is shown as plain text instead.
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(encodedItemDetails.Value);
                bitmapImage.EndInit();
            }
            catch (Exception e)
            {
                Log.WriteWarning(
                    $"Can not load image from {encodedItemDetails.Value}{Environment.NewLine}{e}");
                bitmapImage = null;
            }

            if (bitmapImage != null)
            {
                // Stretch.None shows the image at its natural size inside the tooltip.
                var image = new Image { Source = bitmapImage, Stretch = Stretch.None };
                var run = new Run(encodedItemDetails.Description)
                              {
                                  FontWeight = FontWeights.Bold,
                                  ToolTip = image
                              };
                ToolTipService.SetShowDuration(run, ToolTipShowDuration);
                para.Inlines.Add(run);
            }
            else
            {
                para.Inlines.Add(encodedItemDetails.Description);
            }
        }

        private static EncodedItemDetails GetLink(string text, int offset)
        {
            return GetEncodedItemDetails(text, offset, EmbeddedItemType.Link, "<link value=\"", "\">", "</link>");
        }

        private static EncodedItemDetails GetToolTip(string text, int offset)
        {
            return GetEncodedItemDetails(text, offset, EmbeddedItemType.ToolTip, "<tooltip value=\"", "\">",
                "</tooltip>");
        }

        private static EncodedItemDetails GetImage(string text, int offset)
        {
            return GetEncodedItemDetails(text, offset, EmbeddedItemType.Image, "<image value=\"", "\">", "</image>");
        }

        /// <summary>
        /// Finds the opening tag, then the end of its value, then the closing tag, each with an
        /// ordinal search starting after the previous match; any miss returns null. The description
        /// is taken raw, so tags nested inside it are not parsed.
        /// </summary>
        private static EncodedItemDetails GetEncodedItemDetails(string text, int offset, EmbeddedItemType type,
                                                                string startLinkTag, string startLinkCloseTag,
                                                                string endLinkTag)
        {
            int startLinkStart;
            if ((startLinkStart = text.IndexOf(startLinkTag, offset, StringComparison.Ordinal)) == -1)
            {
                return null;
            }

            int linkStart;
            if ((linkStart = text.IndexOf(startLinkCloseTag, startLinkStart + startLinkTag.Length,
                                          StringComparison.Ordinal)) == -1)
            {
                return null;
            }

            int endLinkStart;
            if ((endLinkStart =
                 text.IndexOf(endLinkTag, linkStart + startLinkCloseTag.Length, StringComparison.Ordinal)) ==
                -1)
            {
                return null;
            }

            // In the tooltip example, valueStart is 18 and the value ends at 19, where the
            // quote-bracket begins. The description runs from 21 up to the closing tag at 22.
            var valueStart = startLinkStart + startLinkTag.Length;
            var value = text.Substring(valueStart, linkStart - valueStart);

            var descriptionStart = linkStart + startLinkCloseTag.Length;
            var description = text.Substring(descriptionStart, endLinkStart - descriptionStart);

            return new EncodedItemDetails
                       {
                           Type = type,
                           Description = description,
                           Value = value,
                           ItemStart = startLinkStart,
                           NewOffset = endLinkStart + endLinkTag.Length
                       };
        }

        /// <summary>
        /// Builds measurable text from GetText, then applies each Run's font, size, brush, stretch
        /// and decorations over its character range. pos must advance exactly as GetText appends (a
        /// run's length for a Run, Environment.NewLine for a paragraph end), or the ranges drift.
        /// For runs "ab" and "c" in one paragraph, the ranges are start 0 length 2 and start 2
        /// length 1.
        /// </summary>
        private static FormattedText GetFormattedText(FlowDocument document, double dpiScaleFactor)
        {
            var formattedText = new FormattedText(GetText(document), CultureInfo.CurrentCulture,
                                                  document.FlowDirection,
                                                  new Typeface(document.FontFamily, document.FontStyle,
                                                               document.FontWeight, document.FontStretch),
                                                  document.FontSize, document.Foreground,
                                                  dpiScaleFactor);
            var pos = 0;

            foreach (var textElement in GetRunsAndParagraphs(document))
            {
                if (textElement is Run run)
                {
                    var runLength = run.Text.Length;
                    formattedText.SetFontFamily(run.FontFamily, pos, runLength);
                    formattedText.SetFontStyle(run.FontStyle, pos, runLength);
                    formattedText.SetFontWeight(run.FontWeight, pos, runLength);
                    formattedText.SetFontSize(run.FontSize, pos, runLength);
                    formattedText.SetForegroundBrush(run.Foreground, pos, runLength);
                    formattedText.SetFontStretch(run.FontStretch, pos, runLength);
                    formattedText.SetTextDecorations(run.TextDecorations, pos, runLength);

                    pos += runLength;
                }
                else
                {
                    pos += Environment.NewLine.Length;
                }
            }

            return formattedText;
        }

        private static string GetText(FlowDocument doc)
        {
            var stringBuilder = new StringBuilder();

            foreach (TextElement textElement in GetRunsAndParagraphs(doc))
            {
                stringBuilder.Append(textElement is Run run ? run.Text : Environment.NewLine);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Walks every context position and yields an element at the point just before its end tag.
        /// Each Run and Paragraph therefore comes once, in document order, with a paragraph's runs
        /// before the paragraph itself. Other elements such as Hyperlink are skipped, but the runs
        /// inside them are yielded.
        /// </summary>
        private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            for (var position = doc.ContentStart;
                 position != null && position.CompareTo(doc.ContentEnd) <= 0;
                 position = position.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
                {
                    switch (position.Parent)
                    {
                        case Run run:
                            yield return run;
                            break;
                        case Paragraph paragraph:
                            yield return paragraph;
                            break;
                    }
                }
            }
        }
    }
}

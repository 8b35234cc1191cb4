/*
 * Splits text holding an <accent>…</accent> segment into start, accented and end parts shown by
 * named child elements, and sizes a background accent image. Setting Text runs OnTextChanged,
 * which zeroes the image width, calls Apply, then sets the image margin and height by UI culture.
 * Apply fills the parts and a measuring text box, then calls OnSizeChanged to choose which tail of
 * the measured first line goes into EndTextPlaceholder. The image width later follows whatever
 * element raises OnAccentedBlockSizeChanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dalrotia.Spotlight.Core.Ui.Behaviors;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.Lansazo
{
    public partial class AccentedTextBlock
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof (Text),
            typeof (string),
            typeof (AccentedTextBlock),
            new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty AccentImageSourceProperty = DependencyProperty.Register(
            nameof (AccentImageSource),
            typeof (string),
            typeof (AccentedTextBlock),
            new PropertyMetadata(null));

        public static readonly DependencyProperty AccentImageBrushProperty = DependencyProperty.Register(
            nameof (AccentImageBrush),
            typeof (Brush),
            typeof (AccentedTextBlock),
            new PropertyMetadata(null));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string AccentImageSource
        {
            get => (string)GetValue(AccentImageSourceProperty);
            set => SetValue(AccentImageSourceProperty, value);
        }

        public Brush AccentImageBrush
        {
            get => (Brush)GetValue(AccentImageBrushProperty);
            set => SetValue(AccentImageBrushProperty, value);
        }

        public AccentedTextBlock()
        {
            InitializeComponent();
        }

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = obj as AccentedTextBlock;
            if (textBlock is null)
            {
                return;
            }

            // Set accent image zero width to prevent layout issues before applying svg
            textBlock.BackgroundImage.Width = 0;

            // Null becomes an empty string, which Apply treats as text without an accent tag.
            string text = args.NewValue?.ToString() ?? string.Empty;
            Apply(textBlock, text);

            // For these three IETF tags the image sits 5 units down at 1.1 × FontSize high;
            // otherwise it sits 12 down at 0.75 × FontSize. So FontSize 20 gives 22 versus 15.
            // This runs even when Apply returned early.
            string[] lineHeightAdjustmentCultures = { "ja-JP", "zh-CN", "zh-TW" };

            bool needsMarginAdjustement = lineHeightAdjustmentCultures.Contains(CultureInfo.CurrentUICulture.IetfLanguageTag);

            //Because the height of the line in Chinese and Japanese is bigger than the standard, we need to correct the values.                
            textBlock.BackgroundImage.Margin = new Thickness(0, needsMarginAdjustement ? 5 : 12, 0, 0);
            textBlock.BackgroundImage.Height = textBlock.FontSize * (1 + (needsMarginAdjustement ? 0.1 : -0.25));
        }

        private static void Apply(AccentedTextBlock textBlock, string text)
        {
            const string startAccentTag = "<accent>";
            const string endAccentTag = "</accent>";

            var (startText, restOfTextWithAccent) = Split(text, startAccentTag);
            // With no start tag, or nothing after it, Apply returns and leaves the child texts
            // from any earlier value in place.
            if (string.IsNullOrEmpty(restOfTextWithAccent))
            {
                return;
            }

            // Without a closing tag, the whole remainder counts as accented and endText is empty.
            // For example, "Scan <accent>now</accent> today" gives "Scan ", "now" and " today".
            var (accentedText, endText) = Split(restOfTextWithAccent, endAccentTag);

            textBlock.StartText.Text = startText;
            textBlock.AccentedText.Text = accentedText;
            // EndText receives the whole string with the start and accented parts wrapped in a
            // <color> tag. MeasureTextBox receives the plain, tag-free text for line measurement.
            textBlock.EndText.SetCurrentValue(FormattedTextBehavior.FormattedTextProperty, $"<color>{startText}{accentedText}</color>{endText}");

            textBlock.MeasureTextBox.Text = startText + accentedText + endText;

            // Called directly with a null event argument, which OnSizeChanged never reads, so the
            // end placeholder is recomputed for the new text.
            textBlock.OnSizeChanged(textBlock, null);
        }

        private static (string textBeforeTag, string textAfterTag) Split(string text, string tag)
        {
            // Case-insensitive ordinal search that splits on the first occurrence only. For
            // example, "ab<accent>cd" finds index 2 and returns ("ab", "cd"); without the tag, the
            // text comes back whole with an empty remainder.
            int tagIndex = text.IndexOf(tag, StringComparison.OrdinalIgnoreCase);
            if (tagIndex == -1)
            {
                return (text, string.Empty);
            }

            string textBeforeTag = text.Substring(0, tagIndex);
            string textAfterTag = text.Substring(tagIndex + tag.Length, text.Length - tagIndex - tag.Length);

            return (textBeforeTag, textAfterTag);
        }

        private void OnAccentedBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the accent image as wide as the element raising this event, after
            // OnTextChanged zeroed it.
            BackgroundImage.Width = e.NewSize.Width;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var textBlock = sender as AccentedTextBlock;
            if (textBlock is null) return;

            var firstLine = GetTextFirstLine(textBlock);

            // Calculate end text 
            int accentEndIndex = textBlock.StartText.Text.Length + textBlock.AccentedText.Text.Length + 1; // +1 for spanning to line separator
            // With "Scan " and "now", the index is 5 + 3 + 1 = 9. For the first line "Scan now
            // today", the placeholder becomes " today" when MeasureTextBox has one line, and
            // "today" otherwise. A first line of 9 characters or fewer leaves the placeholder
            // empty.
            if (accentEndIndex >= firstLine.Length)
            {
                textBlock.EndTextPlaceholder.Text = string.Empty;
            }
            else
            {
                string lineSeparator = textBlock.MeasureTextBox.LineCount == 1 ? " " : string.Empty;
                textBlock.EndTextPlaceholder.Text = lineSeparator + firstLine.Substring(accentEndIndex);
            }
        }

        private string GetTextFirstLine(AccentedTextBlock textBlock)
        {
            try
            {
                return textBlock.MeasureTextBox.GetLineText(0) ?? string.Empty;
            }
            catch
            {
                // We might get index out of range exception because MeasureTextBox has no text or line at index
                return string.Empty;
            }
        }
    }
}

/*
 * An attached FormattedText property for TextBlocks. When the value changes, the TextBlock's
 * Inlines are rebuilt: plain text becomes Runs, and text between <Bold> and </Bold> becomes
 * SemiBold Spans. Tags match case-insensitively and cannot be nested. The first '<' that does not
 * start a supported tag ends parsing, so everything from there on, including later <Bold> tags,
 * shows as plain text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Dalrotia.Spotlight.UI.AdministrativeRightsProvider
{
    public static class TextFormatter
    {
        // Bold
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText", typeof(string), typeof(TextFormatter),
                new UIPropertyMetadata(string.Empty, TextChanged));

        public static string GetFormattedText(DependencyObject obj)
        {
            return (string)obj.GetValue(FormattedTextProperty);
        }

        public static void SetFormattedText(DependencyObject obj, string value)
        {
            obj.SetValue(FormattedTextProperty, value);
        }

        private static void TextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // A null or non-string value returns here, so Inlines are not cleared.
            if (!(args.NewValue is string)) return;
            UpdateText(sender, (string)args.NewValue);
        }

        private static void UpdateText(DependencyObject sender, object value)
        {
            if (sender is TextBlock && value != null)
            {
                var control = (TextBlock)sender;
                var text = value.ToString();

                // An empty string also returns before Inlines.Clear, so the previous content
                // stays.
                if (string.IsNullOrEmpty(text))
                    return;

                var currentChars = 0;
                var lastCharsEnded = 0;
                control.Inlines.Clear();

                while (true)
                {
                    // Searches only from the end of the last consumed segment, so text already
                    // emitted is not read again.
                    currentChars = text.IndexOf("<", lastCharsEnded, StringComparison.InvariantCultureIgnoreCase);
                    SupportedTags tag = SupportedTags.None;
                    string tagAsText = string.Empty;

                    if (currentChars >= 0)
                    {
                        foreach (SupportedTags st in Enum.GetValues(typeof(SupportedTags)))
                        {
                            // Checks each enum name as "<Name>". A "<None>" match is treated below
                            // as unsupported.
                            if (text.Substring(currentChars).StartsWith(string.Format("<{0}>", st), StringComparison.InvariantCultureIgnoreCase))
                            {
                                tag = st;
                                tagAsText = st.ToString();
                                break;
                            }
                        }

                        if (tag == SupportedTags.None)
                        {
                            currentChars = -1;
                        }
                    }


                    if (currentChars >= 0)
                    {
                        // Normal text in front
                        var normal = text.Substring(lastCharsEnded, currentChars - lastCharsEnded);
                        // This Run may be empty when the tag sits at the very start of the text or
                        // right after a closing tag.
                        control.Inlines.Add(new Run(normal));

                        // Text with formatting
                        currentChars += ("<" + tagAsText + ">").Length;
                        // Takes the first matching closing tag after the opening one, which is why
                        // nesting is not supported.
                        lastCharsEnded = text.IndexOf("</" + tagAsText + ">", currentChars, StringComparison.InvariantCultureIgnoreCase);
                        if (lastCharsEnded < 0)
                        {
                            // No closing tag: the rest, including the opening tag, is plain text.
                            control.Inlines.Add(new Run(text.Substring(currentChars - ("<" + tagAsText + ">").Length)));
                            break;
                        }
                    }
                    else
                    {
                        // Add text till end
                        var normal = text.Substring(lastCharsEnded, text.Length - lastCharsEnded);
                        control.Inlines.Add(new Run(normal));
                        break;
                    }


                    // Always true here, because a closing tag that was found lies at or after
                    // currentChars. For "Hi <Bold>you</Bold>!", the bold text spans indices 9 to
                    // 12 ("you"), and then lastCharsEnded moves to 19.
                    if (lastCharsEnded >= currentChars)
                    {
                        var formattedText = text.Substring(currentChars, lastCharsEnded - currentChars);
                        var span = new Span(new Run(formattedText));
                        span.FontWeight = FontWeights.SemiBold;
                        // The span copies the TextBlock's font size, so only the weight differs
                        // from the surrounding text.
                        span.FontSize = control.FontSize;
                        control.Inlines.Add(span);

                        lastCharsEnded += ("</" + tagAsText + ">").Length;
                    }
                }
            }
        }

        /// <summary>
        /// Only Bold is ever applied; None is the "no tag found" marker.
        /// </summary>
        private enum SupportedTags
        {
            None,
            Bold
        }
    }
}

/*
 * Renders a small tag markup held in the attached FormattedText property as TextBlock inlines.
 * Every property-changed callback funnels into UpdateText, which reads the current text and
 * foreground, clears the block's inlines and rebuilds them. It scans for the next opening tag,
 * emits the plain text before it as a Run, and turns the tagged content into a styled Span,
 * Underline, Italic, inline Image or Hyperlink. Each link gets its zero-based position as command
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dalrotia.Spotlight.Core.Ui.Behaviors
{
    public static class FormattedTextBehavior
    {
        #region Dependency Properties

        /// <summary>
        /// The default empty string renders nothing; only a change runs TextChanged and a rebuild.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached(
            "FormattedText",
            typeof(string),
            typeof(FormattedTextBehavior),
            new UIPropertyMetadata(string.Empty, TextChanged));

        public static string GetFormattedText(DependencyObject obj) =>
            (string)obj.GetValue(FormattedTextProperty);

        public static void SetFormattedText(DependencyObject obj, string value) =>
            obj.SetValue(FormattedTextProperty, value);

        /// <summary>
        /// Applied to every tagged run except links; plain runs outside tags keep the TextBlock's
        /// own foreground.
        /// </summary>
        public static readonly DependencyProperty FormattedTextForegroundProperty =
            DependencyProperty.RegisterAttached(
                "FormattedTextForeground",
                typeof(Brush),
                typeof(FormattedTextBehavior),
                new UIPropertyMetadata(null, ForegroundChanged));

        public static Brush GetFormattedTextForeground(DependencyObject obj) =>
            (Brush)obj.GetValue(FormattedTextForegroundProperty);
        public static void SetFormattedTextForeground(DependencyObject obj, Brush value)
            => obj.SetValue(FormattedTextForegroundProperty, value);

        public static readonly DependencyProperty FormattedTextLinkForegroundProperty =
            DependencyProperty.RegisterAttached("FormattedTextLinkForeground", typeof(Brush),
                typeof(FormattedTextBehavior),
                new UIPropertyMetadata(null, LinkForegroundChanged));

        public static Brush GetFormattedTextLinkForeground(DependencyObject obj) =>
            (Brush)obj.GetValue(FormattedTextLinkForegroundProperty);

        public static void SetFormattedTextLinkForeground(DependencyObject obj, Brush value) =>
            obj.SetValue(FormattedTextLinkForegroundProperty, value);

        public static readonly DependencyProperty FormattedTextLinkHoverProperty =
            DependencyProperty.RegisterAttached("FormattedTextLinkHover", typeof(Brush),
                typeof(FormattedTextBehavior),
                new UIPropertyMetadata(null, LinkHoverChanged));

        public static Brush GetFormattedTextLinkHover(DependencyObject obj) =>
            (Brush)obj.GetValue(FormattedTextLinkHoverProperty);

        public static void SetFormattedTextLinkHover(DependencyObject obj, Brush value) =>
            obj.SetValue(FormattedTextLinkHoverProperty, value);

        /// <summary>
        /// Read at rebuild time, so a command set before the text reaches the links, and setting it
        /// later triggers a rebuild as well.
        /// </summary>
        public static readonly DependencyProperty FormattedTextLinkCommandProperty =
            DependencyProperty.RegisterAttached("FormattedTextLinkCommand", typeof(ICommand),
                typeof(FormattedTextBehavior),
                new UIPropertyMetadata(null, LinkCommandChanged));

        public static ICommand GetFormattedTextLinkCommand(DependencyObject obj) =>
            (ICommand)obj.GetValue(FormattedTextLinkCommandProperty);

        public static void SetFormattedTextLinkCommand(DependencyObject obj, ICommand value) =>
            obj.SetValue(FormattedTextLinkCommandProperty, value);

        /// <summary>
        /// Each callback ignores a null or mistyped new value, so clearing a property does not
        /// trigger a rebuild.
        /// </summary>
        private static void ForegroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(args.NewValue is Brush newVal))
            {
                return;
            }

            UpdateText(sender, PropertyType.Foreground, newVal);
        }

        private static void LinkForegroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(args.NewValue is Brush newVal))
            {
                return;
            }

            UpdateText(sender, PropertyType.LinkForeground, newVal);
        }

        private static void LinkHoverChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(args.NewValue is Brush newVal))
            {
                return;
            }

            UpdateText(sender, PropertyType.LinkHover, newVal);
        }

        private static void TextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(args.NewValue is string newVal))
            {
                return;
            }

            UpdateText(sender, PropertyType.Text, newVal);
        }

        private static void LinkCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(args.NewValue is ICommand newVal))
            {
                return;
            }

            UpdateText(sender, PropertyType.LinkCommand, newVal);
        }

        /// <summary>
        /// Only a TextBlock target with a non-null value is handled. The switch takes the changed
        /// value from the argument and the other value from the element, so text and foreground can
        /// be set in either order.
        /// </summary>
        private static void UpdateText(DependencyObject sender, PropertyType propertyType, object value)
        {
            if (!(sender is TextBlock tbox) || value is null)
            {
                return;
            }

            Brush foreground;
            string text;

            switch (propertyType)
            {
                case PropertyType.Text:
                    text = value.ToString();
                    foreground = GetFormattedTextForeground(sender);
                    break;
                case PropertyType.Foreground:
                    text = GetFormattedText(sender);
                    foreground = (Brush)value;
                    break;
                case PropertyType.LinkForeground:
                    text = GetFormattedText(sender);
                    foreground = GetFormattedTextForeground(sender);
                    break;
                case PropertyType.LinkHover:
                    text = GetFormattedText(sender);
                    foreground = GetFormattedTextForeground(sender);
                    break;
                default:
                    text = GetFormattedText(sender);
                    foreground = GetFormattedTextForeground(sender);
                    break;
            }

            // An empty or null text returns before the inlines are cleared, so the previously
            // rendered inlines stay in place.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // index is the start of the text not yet emitted, indexStart the position of the
            // candidate tag, and linkInlineIndex counts the links emitted so far.
            var indexStart = 0;
            var index = 0;
            var linkInlineIndex = 0;

            tbox.Inlines.Clear();

            while (true)
            {
                // Each pass handles one tag. For "Hi <Bold>you</Bold>!" the '<' is at 3, so "Hi "
                // is emitted, indexStart moves to 9 past the tag, the closing tag is found at 12,
                // "you" becomes a SemiBold span, index jumps to 19, and the next pass finds no '<'
                // and emits "!".
                indexStart = text.IndexOf("<", index, StringComparison.InvariantCultureIgnoreCase);

                var supportedTag = SupportedTags.None;
                string tag = string.Empty;
                if (indexStart >= 0)
                {
                    // Tags are matched case-insensitively including the closing '>', so "<Bold>"
                    // does not match the start of "<BoldExtraLargeFont>". A '<' that starts no
                    // supported tag sets indexStart to -1, which emits everything from index to
                    // the end as one plain run, any later tags included.
                    foreach (SupportedTags item in Enum.GetValues(typeof(SupportedTags)))
                    {
                        if (text.Substring(indexStart).StartsWith(string.Format("<{0}>", item), StringComparison.InvariantCultureIgnoreCase))
                        {
                            supportedTag = item;
                            tag = item.ToString();
                            break;
                        }
                    }

                    if (supportedTag == SupportedTags.None)
                    {
                        indexStart = -1;
                    }
                }

                if (indexStart >= 0)
                {
                    tbox.Inlines.Add(new Run(text.Substring(index, indexStart - index)));
                    indexStart = indexStart + ("<" + tag + ">").Length;
                    // Br needs no closing tag: index is set just past "<Br>", so the check below
                    // succeeds with empty content. Other tags search for their closing tag after
                    // the opening one.
                    index = supportedTag == SupportedTags.Br ? indexStart : text.IndexOf("</" + tag + ">", indexStart, StringComparison.InvariantCultureIgnoreCase);
                }
                else
                {
                    tbox.Inlines.Add(new Run(text.Substring(index, text.Length - index)));
                    return;
                }

                // When the closing tag is missing, index becomes -1 and the rest of the text,
                // from the opening tag on, is added as one plain run.
                if (index >= indexStart)
                {
                    //we found the close tag
                    var stringInTag = new Run(supportedTag == SupportedTags.Br ? Environment.NewLine : text.Substring(indexStart, index - indexStart));

                    // Links are left without a foreground so the Hyperlink style decides their
                    // colour.
                    if (foreground != null && supportedTag != SupportedTags.Link)
                    {
                        stringInTag.Foreground = foreground;
                    }

                    switch (supportedTag)
                    {
                        case SupportedTags.Color:
                        case SupportedTags.Br:
                            tbox.Inlines.Add(new Span(stringInTag));
                            break;
                        case SupportedTags.Bold:
                            // FontSize is copied from the TextBlock; BoldExtraLargeFont doubles
                            // it, so 12 becomes 24.
                            tbox.Inlines.Add(new Span(stringInTag) { FontWeight = FontWeights.SemiBold, FontSize = tbox.FontSize });
                            break;
                        case SupportedTags.BoldExtraLargeFont:
                            tbox.Inlines.Add(new Span(stringInTag) { FontWeight = FontWeights.ExtraBold, FontSize = tbox.FontSize * 2.0 });
                            break;
                        case SupportedTags.Underline:
                            tbox.Inlines.Add(new Underline(stringInTag));
                            break;
                        case SupportedTags.Italic:
                            tbox.Inlines.Add(new Italic(stringInTag));
                            break;
                        case SupportedTags.Image:
                            // The tag content is the image path; a value that does not already
                            // start with a pack application URI is treated as a file name under
                            // the application's Images pack folder.
                            string path = text.Substring(indexStart, index - indexStart);
                            if (!path.StartsWith("pack://application", StringComparison.OrdinalIgnoreCase))
                                path = "pack://application:,,,/UI.Styles;component/Images/" + path;
                            var image = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                            var uiContainer = new InlineUIContainer(
                                new Image
                                {
                                    Stretch = Stretch.None,
                                    Source = image,
                                    Margin = new Thickness(0, 0, 0, -2)
                                });
                            tbox.Inlines.Add(uiContainer);
                            break;
                        case SupportedTags.Link:
                            // The style is looked up under the "Hyperlink" key in application
                            // resources. CommandParameter is the link's zero-based order in the
                            // text, so the first link passes 0 and the second 1.
                            var link = new Hyperlink(stringInTag)
                            {
                                Style = (Style)Application.Current.Resources["Hyperlink"],
                                FontSize = tbox.FontSize,
                                Command = GetFormattedTextLinkCommand(sender),
                                CommandParameter = linkInlineIndex++
                            };

                            tbox.Inlines.Add(link);
                            break;
                    }

                    // Br has no closing tag to skip; for the others index moves past the closing
                    // tag, for example 12 + 7 for "</Bold>" gives 19.
                    if (supportedTag != SupportedTags.Br)
                    {
                        index = index + ("</" + tag + ">").Length;
                    }
                }
                else
                {
                    tbox.Inlines.Add(new Run(text.Substring(indexStart - ("<" + tag + ">").Length)));
                    return;
                }
            }
        }

        /// <summary>
        /// Member names double as tag names; matching None resets indexStart to -1, so
        /// "&lt;None&gt;" stays plain text.
        /// </summary>
        private enum SupportedTags
        {
            None,
            Bold,
            BoldExtraLargeFont,
            Underline,
            Italic,
            Color,
            Link,
            Image,
            Br
        }

        /// <summary>
        /// Tells UpdateText which value the callback passed in; every case other than Text and
        /// Foreground reads both text and foreground from the element.
        /// </summary>
        private enum PropertyType
        {
            Text,
            Foreground,
            LinkForeground,
            LinkHover,
            LinkCommand
        }

        #endregion
    }
}

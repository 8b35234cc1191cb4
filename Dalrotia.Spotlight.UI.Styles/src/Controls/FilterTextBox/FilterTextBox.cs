using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Styles.Controls.FilterTextBox
{
    /// <summary>
    /// Text box whose text is passed through FiltrationRule on every change, so typed and pasted
    /// text alike end up as the text the field accepts. Without a rule it is a plain text box.
    /// </summary>
    public class FilterTextBox : TextBox
    {
        public static readonly DependencyProperty FiltrationRuleProperty = DependencyProperty.Register(
            nameof(FiltrationRule),
            typeof(ITextInputFiltrationRule),
            typeof(FilterTextBox),
            new PropertyMetadata(null));

        public ITextInputFiltrationRule FiltrationRule
        {
            get => (ITextInputFiltrationRule)GetValue(FiltrationRuleProperty);
            set => SetValue(FiltrationRuleProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            var filtered = FiltrationRule?.Filter(Text ?? string.Empty);
            if (filtered != null && filtered != Text)
            {
                // Setting Text raises this handler again, which then finds nothing to filter.
                var caretIndex = CaretIndex;
                Text = filtered;
                CaretIndex = Math.Min(caretIndex, filtered.Length);
                return;
            }

            base.OnTextChanged(e);
        }
    }
}

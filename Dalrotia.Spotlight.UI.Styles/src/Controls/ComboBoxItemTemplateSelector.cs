/*
 * Picks a template per container: content presented by a ComboBox's own template, such as the
 * closed box's current selection, gets SelectedItemTemplate, and everything else, including
 * drop-down items, gets ItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedItemTemplate { get; set; } 
        public DataTemplate ItemTemplate { get; set; }
        
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return (container as FrameworkElement)?.TemplatedParent is ComboBox ? SelectedItemTemplate : ItemTemplate;
        }
    }
}

/*
 * Picks the region template by where the item is shown: the combo box's selected-item area gets
 * RegionsSelected, and drop-down entries get RegionsDropDownItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    public class RegionsTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var contentPresenter = (ContentPresenter)container;

            var dataTemplateKey = contentPresenter.TemplatedParent is ComboBox ? "RegionsSelected" : "RegionsDropDownItem";

            return (DataTemplate)contentPresenter.FindResource(dataTemplateKey);
        }
    }
}

/*
 * Represents one app rule row with a blocked-once tooltip, plus a call that re-raises
 * notifications for translated text.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList
{
    internal interface IAppRuleItemViewModel : IRuleActionContainer, INotifyPropertyChanged
    {
        string BlockedOnceToolTip { get; }
        void RaiseTranslatablePropertiesChanged();
    }
}

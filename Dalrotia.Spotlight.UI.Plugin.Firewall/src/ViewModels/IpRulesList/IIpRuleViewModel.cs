/*
 * Represents one IP rule row with LastModified and OriginalLastModified times.
 * WithOriginalLastModified takes a DateTime and returns an IIpRuleViewModel, and notifications for
 * translated text can be re-raised.
 */
using System;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList
{
    internal interface IIpRuleViewModel : IIpRuleActionContainer, INotifyPropertyChanged
    {
        DateTime LastModified { get; }
        DateTime OriginalLastModified { get; }
        IIpRuleViewModel WithOriginalLastModified(DateTime lastModified);

        void RaiseTranslatablePropertiesChanged();
    }
}

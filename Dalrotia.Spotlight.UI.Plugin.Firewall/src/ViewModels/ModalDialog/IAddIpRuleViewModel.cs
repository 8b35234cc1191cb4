using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// The optional ruleAction and addResult let the dialog open preset, for example again after an
    /// earlier AddIpRule result.
    /// </summary>
    internal interface IAddIpRuleViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets rule id.
        /// </summary>
        string RuleId { get; }

        /// <summary>
        /// Gets IP address.
        /// </summary>
        string IpAddress { get; }

        /// <summary>
        /// Gets rule action.
        /// </summary>
        RuleAction? RuleAction { get; }

        /// <summary>
        /// Set input information.
        /// </summary>
        void Bind(string id, string ipAddress, RuleAction? ruleAction = null, AddIpRuleResult? addResult = null);
    }
}

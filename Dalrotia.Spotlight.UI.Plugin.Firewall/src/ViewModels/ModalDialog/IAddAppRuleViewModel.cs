using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// Stays null until the user chooses an action, so a null RuleAction means no action was
    /// chosen.
    /// </summary>
    internal interface IAddAppRuleViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets rule id.
        /// </summary>
        string RuleId { get; }

        /// <summary>
        /// Gets app path.
        /// </summary>
        string AppPath { get; }

        /// <summary>
        /// Gets rule action.
        /// </summary>
        RuleAction? RuleAction { get; }

        /// <summary>
        /// Set input information.
        /// </summary>
        void Bind(string id, string path, string description);
    }
}

using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels
{
    /// <summary>
    /// The card after the scan options that opens the list of scheduled scans.
    /// </summary>
    public class ManageScans : IViewModel
    {
        public ManageScans(ICommand command)
        {
            Command = command;
        }

        public ICommand Command { get; }
    }
}

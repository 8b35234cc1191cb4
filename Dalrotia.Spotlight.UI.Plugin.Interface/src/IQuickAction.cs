using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Interface
{
    /// <summary>
    /// An action a UI plug-in offers on the dashboard: its title and icon by resource name, whether
    /// it can be offered now, and the command that runs it.
    /// </summary>
    public interface IQuickAction
    {
        string TitleLocId { get; }

        string IconResourceName { get; }

        bool IsAvailable { get; }

        ICommand ExecuteCommand { get; }
    }
}

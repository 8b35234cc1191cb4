/*
 * Factory contract with one parameterless method that returns an IExclusionViewModel.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IExclusionViewModelFactory
    {
        IExclusionViewModel CreateExclusionViewModel();
    }
}

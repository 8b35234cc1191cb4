/*
 * Contract for building a command for the view model type given as the generic argument. That type
 * must be a reference type implementing IViewModel.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System.Windows.Input;

    using Dalrotia.Spotlight.Core.Ui.Foundation;

    public interface INavigationCommandFactory
    {
        ICommand Create<T>()
            where T : class, IViewModel;
    }
}

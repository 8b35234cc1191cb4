/*
 * Builds commands that navigate to a view model type through the injected navigation service.
 * Navigation happens each time the command executes, not when it is created.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Prism.Commands;

namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    internal sealed class NavigationCommandFactory : INavigationCommandFactory
    {
        private readonly INavigationService _navigation;

        public NavigationCommandFactory(INavigationService navigation)
        {
            _navigation = navigation;
        }

        public ICommand Create<T>() where T : class, IViewModel
        {
            return new DelegateCommand(() => _navigation.NavigateTo<T>());
        }
    }
}

/*
 * Internal main menu view model extending the public Api interface of the same name. It adds the
 * primary and secondary category view models, the GetPrime view model and the current menu state.
 * It can also freeze the menu state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Api;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    internal interface IMainMenuViewModel : Api.IMainMenuViewModel, IMenuStateController, IViewModel, INotifyPropertyChanged
    {
        IEnumerable<ICategoryViewModel> PrimaryCategories { get; }
        IEnumerable<ISecondaryCategoryViewModel> SecondaryCategories { get; }
        IGetPrimeViewModel GetPrime { get; }

        MenuState MenuState { get; }
    }
}

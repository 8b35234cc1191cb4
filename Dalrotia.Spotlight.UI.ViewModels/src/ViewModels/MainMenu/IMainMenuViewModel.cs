using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    /// <summary>
    /// The left main menu: its items, which one is selected, and the content switch a new selection
    /// asks for.
    /// </summary>
    public interface IMainMenuViewModel
    {
        event Action<string, AnimationType, Direction> NewContentSet;

        IEnumerable<IMainMenuItem> MenuItems { get; }

        IMainMenuItem FindItem(string viewKey);

        void SelectTab(Category category);
    }
}

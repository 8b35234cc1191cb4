/*
 * Switches the active view by view-model type, by view key, or by view-model type under a parent
 * type, optionally animated, and returns the activated view model. It also exposes a Content view
 * model and selects a menu Category.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    public interface IViewPresenter
    {
        IViewModelEvents Content { get; }
        void SetCategory(Category page);
        T SetActiveView<T>(IAnimation? animation = null) where T : class, IViewModel;
        IViewModelEvents SetActiveView(string viewKey);
        TView SetActiveView<TView>(System.Type parentType, IAnimation? animation = null) where TView : class, IViewModel;
    }
}

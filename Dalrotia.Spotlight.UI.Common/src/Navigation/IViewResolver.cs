/*
 * Maps between view keys, view types, views and view models: a key from a type, a view from a
 * type, key or view model, a view type from a key, and a named Window as a Maybe.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    public interface IViewResolver
    {
        string GetViewKey<T>();

        string GetViewKey(System.Type type);

        object GetView<T>();

        object GetView(string viewKey);

        object GetView(IViewModel vm);

        System.Type GetViewType(string viewKey);

        Maybe<System.Windows.Window> GetWindow(string name);

        IViewModelEvents GetViewModelByView(string view);
    }
}

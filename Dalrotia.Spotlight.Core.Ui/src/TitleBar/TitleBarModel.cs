/*
 * Holds the current title bar actions, starting at Default, as one reactive property that view
 * models subscribe to; SetActions replaces the value.
 */
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Ui.Reactive;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar
{
    [ExportEx(typeof(ITitleBarModel))]
    internal sealed class TitleBarModel : ITitleBarModel
    {
        public TitleBarModel()
        {
            // The same object is stored twice: the updateable field keeps Update inside this
            // class, and the public property exposes only the read side.
            _actionsProperty = ReactiveProperty.CreateUpdateable(TitleBarActions.Default);
            ActionsProperty = _actionsProperty;
        }

        public IReactiveProperty<TitleBarActions> ActionsProperty { get; }

        public void SetActions(TitleBarActions actions) => _actionsProperty.Update(actions);

        private readonly IUpdateableReactiveProperty<TitleBarActions> _actionsProperty;
    }
}

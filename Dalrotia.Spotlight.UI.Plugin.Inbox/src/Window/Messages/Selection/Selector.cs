using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Selection
{
    /// <summary>
    /// Keeps the item last selected and tells it it was; null selects nothing.
    /// </summary>
    [ExportEx(typeof(ISelector<>))]
    [Reuse(ReuseType.Transient)]
    internal sealed class Selector<T> : ISelector<T>
        where T : class, ISelectable
    {
        private T _selection;

        public T GetSelection() => _selection;

        public void Select(T item)
        {
            _selection = item;
            item?.Select();
        }
    }
}

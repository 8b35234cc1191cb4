/*
 * Reads and changes the selected item among reference-type ISelectable items.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Selection
{
    internal interface ISelector<T>
        where T : class, ISelectable
    {
        T GetSelection();
        void Select(T item);
    }
}

/*
 * Minimal contract for items that can be told to select themselves.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Selection
{
    internal interface ISelectable
    {
        void Select();
    }
}

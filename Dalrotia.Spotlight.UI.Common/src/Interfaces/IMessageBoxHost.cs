/*
 * Holds whether a message dialog popup is open, plus its data context.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IMessageBoxHost
    {
        bool IsMessageDialogPopupOpen { get; set; }

        object MessageDialogPopupContext { get; set; }
    }
}

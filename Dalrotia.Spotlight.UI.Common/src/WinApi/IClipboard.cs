/*
 * Contract that puts text on the clipboard.
 */
namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    public interface IClipboard
    {
        void SetText(string text);
    }
}

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    /// <summary>
    /// IClipboard straight onto the Windows clipboard; like it, called on the UI thread.
    /// </summary>
    [ExportEx(typeof(IClipboard))]
    internal sealed class SystemClipboard : IClipboard
    {
        public void SetText(string text) => System.Windows.Clipboard.SetText(text);
    }
}

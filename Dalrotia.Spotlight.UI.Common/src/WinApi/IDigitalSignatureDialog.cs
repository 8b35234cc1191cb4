/*
 * Shows a digital signature dialog for a file path.
 */
namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    public interface IDigitalSignatureDialog
    {
        void Show(string path);
    }
}

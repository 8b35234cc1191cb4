/*
 * Contract that takes an ILicense and updates its license from it.
 */
using Dalrotia.Spotlight.Core.Ui.Licensing;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public interface IFakeLicenseModel
    {
        void UpdateLicense(ILicense license);
    }
}

/*
 * Saves and reads a culture in two separate places, one for the user and one for the device.
 */
using System.Globalization;

namespace Dalrotia.Spotlight.UI.Resources
{
    public interface ILanguageStorage
    {
        void CreateUserSetting(CultureInfo cultureInfo);
        void CreateDeviceSetting(CultureInfo cultureInfo);
        CultureInfo ReadUserSetting();
        CultureInfo ReadDeviceSetting();
    }
}

/*
 * Language storage that saves nothing and always reports the current culture, so the user setting
 * it returns is never null.
 */
using System.Globalization;

namespace Dalrotia.Spotlight.UI.Resources;

public class ServiceLanguageStorage : ILanguageStorage
{
    public void CreateUserSetting(CultureInfo? cultureInfo)
    {
    }

    public void CreateDeviceSetting(CultureInfo cultureInfo)
    {
    }

    public CultureInfo ReadUserSetting() => CultureInfo.CurrentCulture;

    public CultureInfo ReadDeviceSetting() => CultureInfo.CurrentCulture;
}

/*
 * Reads and writes the UI language in the Windows registry at two levels, user and device. Every
 * registry error is caught and logged, and reads return null when there is no value or it cannot
 * be read.
 */
using System;
using System.Globalization;
using System.IO;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Microsoft.Win32;
using Serilog;
using ILogger = Serilog.ILogger;
using Registry = Microsoft.Win32.Registry;

namespace Dalrotia.Spotlight.UI.Resources;

/// <summary>
/// Keeps the language as the UiLanguage value in the UserInterface section, per user under UserRegKey and per
/// device under RegKey.
/// </summary>
public class UiLanguageStorage : ILanguageStorage
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<UiLanguageStorage>();

    public void CreateUserSetting(CultureInfo? cultureInfo)
    {
        try
        {
            // The culture is not a string, so SetValue stores its text form. A null culture makes
            // SetValue throw, which is caught and only logged.
            Registry.SetValue(Path.Combine(ProductDefinitions.UserRegKey, SettingsSections.UserInterface.ToString())
                , "UiLanguage", cultureInfo!);
        }
        catch (Exception e)
        {
            _logger.Information(e, "Could not write language to registry.");
        }
    }

    public void CreateDeviceSetting(CultureInfo cultureInfo)
    {
        try
        {
            Registry.SetValue(Path.Combine(ProductDefinitions.RegKey, SettingsSections.UserInterface.ToString())
                , "UiLanguage", cultureInfo);
        }
        catch (Exception e)
        {
            _logger.Information(e, "Could not write language to registry.");
        }
    }

    public CultureInfo? ReadUserSetting()
    {
        try
        {
            // GetValue returns null both when the key is missing and when the value is missing,
            // because the default passed here is null.
            var value = Registry.GetValue(Path.Combine(ProductDefinitions.UserRegKey, SettingsSections.UserInterface.ToString())
                , "UiLanguage", null)?.ToString();

            if (value is not null)
            {
                // A stored name that is not a valid culture throws here; the error is logged and
                // null is returned.
                return new CultureInfo(value);
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, "Could not read language from registry.");
        }

        return null;
    }

    public CultureInfo? ReadDeviceSetting()
    {
        try
        {
            // Same read as the user setting, but under the device-wide key, so both methods follow
            // the same null and error rules.
            var value = Registry.GetValue(Path.Combine(ProductDefinitions.RegKey, SettingsSections.UserInterface.ToString())
                , "UiLanguage", null)?.ToString();

            if (value is not null)
            {
                return new CultureInfo(value);
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, "Could not read language from registry.");
        }

        return null;
    }
}

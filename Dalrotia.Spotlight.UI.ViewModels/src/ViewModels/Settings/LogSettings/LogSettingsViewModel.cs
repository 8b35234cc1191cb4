/*
 * Exposes the antivirus log mode and the log file size limit for binding, reading both from the
 * settings service under the AntivirusGeneral provider when constructed. Each setter first writes
 * the new value through the service and only updates the cached field, raising property change,
 * when the service reports success, so a failed write leaves the shown value as it was. The
 * selectable levels are a fixed list of four entries, and the selected one is found by matching
 * the cached level.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings.LogSettings
{
    [Export]
    [Reuse(ReuseType.Transient)]
    public class LogSettingsViewModel : ViewModel
    {
        private readonly ISettingsServiceClient _client;

        private ushort _logFileMaxSize;
        private AntivirusLogLevel _logLevel;

        public LogSettingsViewModel(ISettingsServiceClient client, ITranslationManager translation)
        {
            this._client = client;
            // If LogMode cannot be read, the level falls back to the enum's default value.
            this._logLevel = GetSetting<AntivirusLogLevel>("LogMode");
            // A failed read of LogSize leaves 10.
            this._logFileMaxSize = GetSetting<ushort>("LogSize", 10);
            AvailableLogLevels = new []
            {
                new LogLevel(AntivirusLogLevel.AllFiles, translation),
                new LogLevel(AntivirusLogLevel.InfectedFiles, translation),
                new LogLevel(AntivirusLogLevel.PlusSuspiciousFiles, translation),
                new LogLevel(AntivirusLogLevel.Disabled, translation),
            };
        }

        public LogLevel[] AvailableLogLevels { get; }

        public LogLevel SelectedLogLevel
        {
            // First throws if the cached level matches none of the four entries, for example a
            // level read from the service that is outside this list.
            get => AvailableLogLevels.First(x => x.Level == _logLevel);
            set
            {
                SetSetting("LogMode", value.Level, () =>
                    SetProperty(ref _logLevel, value.Level));
            }
        }

        public ushort LogfileMaxSize
        {
            get => _logFileMaxSize;
            set
            {
                SetSetting("LogSize", value, () =>
                    SetProperty(ref _logFileMaxSize, value));
            }
        }

        /// <summary>
        /// Sends one write to the AntivirusGeneral provider and calls onSuccess only when the
        /// response is Success; any other response is dropped without notice.
        /// </summary>
        private void SetSetting<T>(string name, T value, Action onSuccess) where T : struct
        {
            var result = _client.SetSetting(
                new SetSettingArgs<T>
                {
                    SettingsProviderKey = "AntivirusGeneral",
                    Name = name,
                    Value = value
                });

            if (result.Response == EResponse.Success)
            {
                onSuccess();
            }
        }

        private T GetSetting<T>(string name, T defaultValue = default (T)) where T : struct
        {
            var result = _client.GetSetting<T>(new GetSettingArgs
            {
                SettingsProviderKey = "AntivirusGeneral",
                Name = name
            });

            // Any non-success response yields defaultValue, and result.Value is ignored in that
            // case.
            return result.Response == EResponse.Success ? result.Value : defaultValue;
        }
    }
}

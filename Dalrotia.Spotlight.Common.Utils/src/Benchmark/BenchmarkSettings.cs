using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Benchmark
{
    /// <summary>
    /// Read from the machine-wide Advanced settings; the working set is trimmed unless
    /// "WorkingSetTrimEnabled" is set to false there.
    /// </summary>
    [ExportEx(typeof(IBenchmarkSettings))]
    public class BenchmarkSettings : IBenchmarkSettings
    {
        private readonly IReadOnlyGlobalSettings _settings;

        public BenchmarkSettings(IReadOnlyGlobalSettings settings)
        {
            _settings = settings;
        }

        public bool IsWorkingSetTrimEnabled()
        {
            return _settings.Read(SettingsSections.Advanced, "WorkingSetTrimEnabled", true);
        }
    }
}

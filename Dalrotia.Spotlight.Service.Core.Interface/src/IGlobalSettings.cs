using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Service.Core.Interface.Settings
{
    /// <summary>
    /// The service's machine-wide settings, read and written; GlobalSettings is the implementation.
    /// </summary>
    public interface IGlobalSettings : ISettings, IReadOnlyGlobalSettings
    {
    }
}

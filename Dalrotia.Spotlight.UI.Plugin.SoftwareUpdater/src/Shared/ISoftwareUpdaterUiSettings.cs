/*
 * Holds one read-write flag recording whether the intro was shown.
 */
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Shared
{
    public interface ISoftwareUpdaterUiSettings
    {
        bool WasIntroShown { get; set; }
    }
}

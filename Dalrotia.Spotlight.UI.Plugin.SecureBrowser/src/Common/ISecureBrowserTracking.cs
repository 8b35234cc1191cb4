/*
 * Contract for storing tracking information for a given run source.
 */
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.Common
{
    public interface ISecureBrowserTracking
    {
        void StoreTrackingInfo(RunSource runSource);
    }
}

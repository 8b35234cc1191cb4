// Namespaces of this part that Service.Core (Utils/UiLauncher.cs, Utils/SystrayLauncher.cs) and Service.ConnectServicesClient
// (Resources/AARRR/AarrrEventTracker.cs) import without using a type from them; each holds only an
// internal mark that makes the namespace exist.
namespace Dalrotia.Spotlight.Service.Core.Interface.Utils
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Service.Core.Interface.Telemetry
{
    internal static class NamespaceMark
    {
    }
}

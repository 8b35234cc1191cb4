// Namespaces of this part that 064 (Utils/UiLauncher.cs, Utils/SystrayLauncher.cs) and 026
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

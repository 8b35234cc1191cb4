// Namespaces of this part that Service.Core (Services/Scanner/JobFactory.cs, Services/HostSmartScannerService.cs,
// Services/HostSmartScanSchedulerService.cs, Utils/AuthenticodeProcessAuthorizationService.cs, the
// Staging conditions that read the user's state settings) and the worker
// import without using a type from them; each holds only an internal mark that makes the namespace exist.
namespace Dalrotia.Spotlight.Common.Interface.Service.Scanner
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Interface.Tracking
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Interface.Utils.Connect
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Interface.State.Settings
{
    internal static class NamespaceMark
    {
    }
}

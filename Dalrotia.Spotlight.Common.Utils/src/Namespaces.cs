// Namespaces of this part that Service.Core (Notifications/Scheduler.cs, Staging/.../WelcomePageReminderShownCondition.cs)
// and Service.Plugin.SystemSpeedup, Service.Plugin.SoftwareUpdater, Service.Plugin.Antivirus.Legacy, UI.Plugin.Dashboard
// (Service.ConnectServicesClient: .Controls, .Exceptions; Service.Worker CrashCollectionTask: .ProductResourceLocator,
// .Cleanup, .EventLogs.EventLogWriting) import without using a type from them; each holds only an internal mark
// that makes the namespace exist.
namespace Dalrotia.Spotlight.Common.Utils.Logging.Extensions
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Utils.Extensions
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Utils.Controls
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Utils.Exceptions
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Utils.ProductResourceLocator
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Utils.Cleanup
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogWriting
{
    internal static class NamespaceMark
    {
    }
}

// Namespaces of this part that 064 (Notifications/Scheduler.cs, Staging/.../WelcomePageReminderShownCondition.cs)
// and 015, 034, 039, 075 (026: .Controls, .Exceptions; 029 CrashCollectionTask: .ProductResourceLocator, .Cleanup,
// .EventLogs.EventLogWriting) import without using a type from them; each holds only an internal mark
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

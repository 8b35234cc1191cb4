using System.Reflection;
using Dalrotia.Spotlight.Common.Interface.CommandLine;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class CommandLineActionIdExtensions
    {
        /// <summary>
        /// True for the actions marked with SkipStartPage: the UI opens on them instead of the
        /// start page.
        /// </summary>
        public static bool ShouldSkipStartPage(this CommandLineActionId actionId)
        {
            return typeof(CommandLineActionId).GetField(actionId.ToString())?.GetCustomAttribute<SkipStartPageAttribute>() != null;
        }
    }
}

/*
 * Creates a ResolverLogger for a named resolver, with a complete-mode flag.
 */
namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    public interface IResolverLoggerFactory
    {
        ResolverLogger CreateLogger(string resolver, bool completeMode);
    }
}

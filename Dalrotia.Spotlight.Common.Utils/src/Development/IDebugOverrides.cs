/*
 * Looks up a typed value by string key, wrapped in a Maybe.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Development
{
    public interface IDebugOverrides
    {
        Maybe<T> Get<T>(string key);
    }
}

using Dalrotia.Functional;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Development
{
    /// <summary>
    /// The overrides of the product as it ships: none. Overrides (licence features, pipe answers,
    /// the default page) belong to development builds only, so every key gives None here.
    /// </summary>
    [ExportEx(typeof(IDebugOverrides))]
    public sealed class DebugOverrides : IDebugOverrides
    {
        public Maybe<T> Get<T>(string key) => Maybe<T>.None;
    }
}

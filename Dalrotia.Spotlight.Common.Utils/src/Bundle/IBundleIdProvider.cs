using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Bundle
{
    /// <summary>
    /// The id of the bundle the product was installed with, if any.
    /// </summary>
    public interface IBundleIdProvider
    {
        Maybe<string> GetBundleId();
    }
}

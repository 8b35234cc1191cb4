using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    /// <summary>
    /// The product signatures the SDK's patch database supports; none when the SDK could not tell.
    /// </summary>
    internal interface ISupportedSignaturesProvider
    {
        Maybe<ICollection<int>> GetSignatures();
    }
}

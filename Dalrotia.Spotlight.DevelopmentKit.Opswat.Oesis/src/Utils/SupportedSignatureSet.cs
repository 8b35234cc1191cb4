/*
 * Caches the supported signature IDs from ISupportedSignaturesProvider behind a Lazy, so the
 * provider runs only on the first IsSupported call after construction or after Invalidate. When
 * the provider returns no set, every signature counts as supported.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability;
using DryIocAttributes;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    [ExportEx(typeof(ISupportedSignatureSet))]
    [ExportEx(typeof(ISupportedSignatureCache))]
    internal class SupportedSignatureSet : ISupportedSignatureSet, ISupportedSignatureCache
    {
        private readonly ISupportedSignaturesProvider _supportedSignaturesProvider;
        private Lazy<Maybe<ICollection<int>>> _signatures;

        public SupportedSignatureSet(ISupportedSignaturesProvider supportedSignaturesProvider)
        {
            _supportedSignaturesProvider = supportedSignaturesProvider;
            Invalidate();
        }

        public bool IsSupported(int signature)
        {
            return _signatures.Value.Match(signatures => signatures.Contains(signature), () => true);
        }

        public void Invalidate()
        {
            // Replacing the Lazy throws away the cached set, so the next IsSupported call queries
            // the provider again.
            _signatures = new Lazy<Maybe<ICollection<int>>>(() => _supportedSignaturesProvider.GetSignatures());
        }
    }
}

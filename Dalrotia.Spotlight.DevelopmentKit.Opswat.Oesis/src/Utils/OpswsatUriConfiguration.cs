/*
 * Supplies the download addresses for the database content and the supported-signatures list, both
 * built from one shared base address.
 */
using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils {
  [ExportEx(typeof(IOpswsatUriConfiguration), IfAlreadyExported.AppendNotKeyed)]
  internal class OpswsatUriConfiguration : IOpswsatUriConfiguration {
    private const string CdnUri = "https://downloads.vendor.example/download/opswat-sdk-database/";

    public Uri DatabaseCdnUri => new Uri(CdnUri);
    /// <summary>
    /// Plain string concatenation, so the trailing slash on the base address is needed to get a
    /// separate path segment.
    /// </summary>
    public Uri SupportedSignaturesUri => new Uri(CdnUri + "supported_signatures.json");
  }
}

using System;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils {
  /// <summary>
  /// Provides all relevant URIs to download OPSWAT content.
  /// </summary>
  internal interface IOpswsatUriConfiguration {
    Uri DatabaseCdnUri { get; }
    /// <summary>
    /// Points to supported_signatures.json inside the folder given by DatabaseCdnUri.
    /// </summary>
    Uri SupportedSignaturesUri { get; }
  }
}

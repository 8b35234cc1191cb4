namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.CertificateTools
{
    /// <summary>
    /// Certificate common names accepted as trusted publishers
    /// </summary>
    public static class KnownCommonNames
    {
        /// <summary>
        /// Compared exactly with the signer certificate's simple name, so each entry must match its
        /// spelling, case and punctuation.
        /// </summary>
        public static readonly string[] Dalrotia = new[] { "Dalrotia Operations GmbH & Co. KG", "Dalrotia Operations GmbH", "Northwind Holding Corp." };
        public static readonly string[] Microsoft = new[] { "Microsoft Corporation" };
    }
}

namespace Dalrotia.Spotlight.Common.Updater.CertificateTools
{
    /// <summary>
    /// Contains known common names.
    /// </summary>
    public static class KnownCommonNames
    {
        /// <summary>
        /// Dalrotia's trustworthy common names.
        /// </summary>
        public static readonly string[] Dalrotia = { "Dalrotia Operations GmbH & Co. KG", "Dalrotia Operations GmbH", "Northwind Holdings Ltd." };
        
        /// <summary>
        /// Microsoft's trustworthy common names.
        /// </summary>
        public static readonly string[] Microsoft = {"Microsoft Corporation"};
    }
}

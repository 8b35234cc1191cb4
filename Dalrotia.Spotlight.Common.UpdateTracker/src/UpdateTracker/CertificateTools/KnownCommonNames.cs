/*
 * Groups of certificate subject names, in the form IsKnownCommonName compares exactly against a
 * signer's name.
 */
namespace Dalrotia.Spotlight.Common.UpdateTracker.CertificateTools
{
    public static class KnownCommonNames
    {
        public static readonly string[] Dalrotia = {"Dalrotia Operations GmbH & Co. KG", "Dalrotia Operations GmbH", "Contoso Holdings Inc."};
        public static readonly string[] Microsoft = {"Microsoft Corporation"};
    }
}

/*
 * Lists the accepted signer simple names, for use as the validCommonNames argument of
 * AuthenticodeVerifier.
 */
namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    public static class KnownCommonNames
    {
        public static readonly string[] Dalrotia = {
            "Dalrotia Operations GmbH & Co. KG", 
            "Dalrotia Operations GmbH",
            "IxleLix Inc." };
        public static readonly string[] Microsoft = { "Microsoft Corporation" };
    }


}

/*
 * Groups certificate common names by publisher in shared arrays; only the fields are readonly, so
 * elements can still be replaced at run time.
 */
namespace Dalrotia.Spotlight.Service.Core.CertificateTools
{
    public static class KnownCommonNames
    {
        public static readonly string[] Dalrotia =
        {
            "Dalrotia Operations GmbH & Co. KG",
            "Dalrotia Operations GmbH",
            "Northwind Software Corp."
        };

        public static readonly string[] Microsoft =
        {
            "Microsoft Corporation"
        };
    }
}

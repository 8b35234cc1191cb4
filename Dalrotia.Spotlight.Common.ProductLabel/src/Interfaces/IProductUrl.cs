/*
 * Supplies product web addresses as strings, plus a method that returns a Uri, chosen by culture,
 * for the VPN India embargo information.
 */
using System;
using System.Globalization;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IProductUrl
    {
        string Support { get; }
        string Help { get; }
        string Eula { get; }
        string Privacy { get; }
        string Terms { get; }
        string CancellationAndRefund { get; }
        string CustomerService { get; }

        Uri GetVpnEmbargoIndiaInfoUri(CultureInfo culture);
    }
}

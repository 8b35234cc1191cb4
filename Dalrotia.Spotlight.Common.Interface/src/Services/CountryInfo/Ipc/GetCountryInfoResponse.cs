/*
 * Serializable response carrying a country code that defaults to an empty string rather than null.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services.CountryInfo.Ipc
{
    [Serializable]
    public class GetCountryInfoResponse : DefaultResponse
    {
        public string CountryCode { get; set; } = string.Empty;
    }
}

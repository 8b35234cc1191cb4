using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.CountryInfo
{
    /// <summary>
    /// The response converter of the country-info REST clients: reads the country and the embargo
    /// flag from a response instead of a JSON:API document.
    /// </summary>
    internal interface ICountryInfoRestResponseConverter : IRestResponseConverter
    {
    }
}

/*
 * Contract that returns the product's company name as a string.
 */
namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal interface IProductInformationProvider
    {
        string GetCompanyName();
    }
}

/*
 * Declares a single Refresh call with no arguments and no result.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
    public interface ILicenseRefresher
    {
        void Refresh();
    }
}

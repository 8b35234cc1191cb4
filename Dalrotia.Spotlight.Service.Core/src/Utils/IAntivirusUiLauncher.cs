/*
 * Opens antivirus management and returns a bool outcome.
 */
namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public interface IAntivirusUiLauncher
    {
        bool ManageAntivirus(); 
    }
}

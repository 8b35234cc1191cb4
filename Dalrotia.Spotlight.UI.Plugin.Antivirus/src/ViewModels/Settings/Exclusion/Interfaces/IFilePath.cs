/*
 * Contract with two methods that each map a path string to another path string.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IFilePath
    {
        string GetMiddleTrimmedDosPath(string path);

        string GetDosPath(string path);
    }
}

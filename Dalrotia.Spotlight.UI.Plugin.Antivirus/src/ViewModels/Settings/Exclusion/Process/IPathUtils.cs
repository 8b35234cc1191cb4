/*
 * Contract with four methods, each taking a file string and returning its name, its location, or
 * tooltip text for either.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    interface IPathUtils
    {
        string GetFileName(string file);

        string GetFileNameTooltip(string file);

        string GetLocation(string file);

        string GetLocationTooltip(string file);
    }
}

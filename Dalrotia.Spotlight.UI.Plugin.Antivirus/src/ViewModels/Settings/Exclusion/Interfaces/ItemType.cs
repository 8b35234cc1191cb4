/*
 * Enum with two explicit values, File as 0 and Folder as 1.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public enum ItemType
    {
        File = 0,
        Folder = 1
    }
}

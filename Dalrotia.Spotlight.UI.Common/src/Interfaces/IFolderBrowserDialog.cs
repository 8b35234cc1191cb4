/*
 * Folder picker: ShowDialog reports success as a bool, and SelectedPath holds the chosen folder.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IFolderBrowserDialog
    {
        bool ShowDialog();
        bool KeepLastPath { get; set; }
        string SelectedPath { get; set; }
    }
}

/*
 * Extended folder picker with multi-select, root folder and title; FolderPaths and FolderPath are
 * nullable and may be unset.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IFolderBrowserDialogEx
    {
        bool ShowDialog();
        bool MultiSelect { get; set; }
        string[]? FolderPaths { get; set; }
        string? FolderPath { get; set; }
        string RootFolder { get; set; }
        string Title { get; set; }
    }
}

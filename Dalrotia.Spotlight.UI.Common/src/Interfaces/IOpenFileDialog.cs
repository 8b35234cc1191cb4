/*
 * File picker with name and existence checks, a filter and multi-select. ShowDialog returns a
 * nullable bool, and FileName and FileNames are nullable.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IOpenFileDialog
    {
        bool? ShowDialog();
        bool KeepLastPath { get; set; }
        bool MultiSelect { get; set; }
        bool ValidateNames { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        string? FileName { get; set; }
        string Filter { get; set; }
        string[]? FileNames { get; }
    }
}

/*
 * Shows a file dialog limited to one extension and returns the chosen path, or null when the
 * dialog is cancelled or the picked file has a different extension.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Extensions
{
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using System.IO;

    public static class IOpenFileDialogExtension
    {
        public static string SelectFileWithExtension(this IOpenFileDialog openFileDialog, string filterExtensionType)
        {
            // For exe this yields (.exe)|*.exe.
            openFileDialog.Filter = "(." + filterExtensionType + ")|*." + filterExtensionType;
            openFileDialog.KeepLastPath = true;

            if (!openFileDialog.ShowDialog().GetValueOrDefault())
            {
                return null;

            }

            var filepath = openFileDialog.FileName;
            // The extension is lower-cased before the compare, so a file ending in .EXE still
            // passes for exe.
            return Path.GetExtension(filepath).ToLower() != "." + filterExtensionType ? null : filepath;


        }
    }
}

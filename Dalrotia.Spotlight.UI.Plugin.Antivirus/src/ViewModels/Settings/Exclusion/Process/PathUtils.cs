/*
 * Turns a file path into display texts: a name that prefers the file's version description, the
 * directory trimmed in the middle, and untrimmed versions of both for tooltips. File system access
 * goes through the injected backend.
 */
using System.IO;
using System.Windows.Resources;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    [ExportEx(typeof(IPathUtils))]
    internal class PathUtils : IPathUtils
    {
        private readonly IFileSystemBackend _fileSystemBackend;

        public PathUtils(IFileSystemBackend fileSystemBackend)
        {
            _fileSystemBackend = fileSystemBackend;
        }

        /// <summary>
        /// For an existing file whose description is "Sample Tool", the name is "Sample Tool"; with
        /// an empty description it is the file info name. For a missing file or a
        /// FileNotFoundException it falls back to Path.GetFileName, so "C:\Apps\tool.exe" gives
        /// "tool.exe". Other exceptions are not caught.
        /// </summary>
        public string GetFileName(string file)
        {
            string fileName = null;

            try
            {
                if (_fileSystemBackend.FileExists(file))
                {
                    string description = _fileSystemBackend.GetVersionInfo(file).FileDescription;
                    fileName = string.IsNullOrWhiteSpace(description) ? _fileSystemBackend.GetFileInfo(file).Name : description;
                }
            }
            catch (FileNotFoundException) { }

            return fileName ?? Path.GetFileName(file);
        }


        public string GetFileNameTooltip(string file)
        {
            return Path.GetFileName(file);
        }

        public string GetLocation(string file)
        {
            // The global:: prefix is needed because, inside this class, the name PathUtils refers
            // to this class and not to the shared utility.
            return global::Dalrotia.Spotlight.Common.Utils.PathUtils.GetMiddleTrimmedPath(Path.GetDirectoryName(file));
        }

        public string GetLocationTooltip(string file)
        {
            return Path.GetDirectoryName(file);
        }
    }
}

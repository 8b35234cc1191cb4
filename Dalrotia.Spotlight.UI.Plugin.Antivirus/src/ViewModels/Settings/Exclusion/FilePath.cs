/*
 * Converts device paths to DOS paths and passes null through as null. It can also middle-trim the
 * converted path for display.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion
{
    [ExportEx(typeof(IFilePath))]
    internal class FilePath : IFilePath
    {
        public string GetMiddleTrimmedDosPath(string path)
        {
            string dosPath = GetDosPath(path);
            return PathUtils.GetMiddleTrimmedPath(dosPath);
        }

        public string GetDosPath(string path)
        {
            // Only the null case is handled here; any other string goes to
            // PathUtils.DevicePathToDosPath as it is.
            if (path != null)
            {
                return PathUtils.DevicePathToDosPath(path);
            }
            return null;
        }
    }
}

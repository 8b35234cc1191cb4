/*
 * Exported as IFileVersionInfoFactory, it reads a file's version resource and returns it wrapped
 * as IFileVersionInfo.
 */
namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    using System.Diagnostics;
    using Dalrotia.Spotlight.Common.Interface;
    using DryIocAttributes;

    [ExportEx(typeof(IFileVersionInfoFactory))]
    public class FileVersionInfoFactory : IFileVersionInfoFactory
    {
        public IFileVersionInfo GetFileVersionInfo(string filePath)
        {
            // If the file does not exist, GetVersionInfo throws FileNotFoundException, which
            // propagates to the caller.
            return new FileVersionInfoWrapper(FileVersionInfo.GetVersionInfo(filePath));
        }
    }
}

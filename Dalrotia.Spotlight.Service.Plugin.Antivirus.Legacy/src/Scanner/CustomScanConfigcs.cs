/*
 * Writes a temporary scan profile with a [CFG] section holding fixed GuiMode and ExitMode values
 * and a [SEARCH] section listing the locations. The file goes under
 * ProductDefinitions.TempFilePath with a random GUID name and an .avp extension, and Create
 * returns its path, or an empty string if writing fails.
 */
using System;
using System.IO;
using System.Text;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Serilog;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner
{
    [ExportEx(typeof(ICustomScanConfig))]
    internal sealed class CustomScanConfigcs : ICustomScanConfig
    {
        private readonly IFileSystemBackend _fileSystemBackend;

        public CustomScanConfigcs(IFileSystemBackend fileSystemBackend)
        {
            _fileSystemBackend = fileSystemBackend;
        }

        public string Create(string[] locations)
        {
            var builder = new StringBuilder();
            builder.AppendLine("[CFG]");
            builder.AppendLine("GuiMode = 1");
            builder.AppendLine("ExitMode = 1");
            builder.AppendLine();
            builder.AppendLine("[SEARCH]");
            // Entries are numbered by position: two locations give Path0 and Path1, an empty array
            // gives none, and a null array throws here.
            for (var i = 0; i < locations.Length; ++i)
            {
                builder.AppendLine($"Path{i}={locations[i]}");
            }

            var path = Path.Combine(ProductDefinitions.TempFilePath, Guid.NewGuid() + ".avp");

            // The folder is created first so the file has somewhere to be written.
            if (!_fileSystemBackend.DirectoryExists(ProductDefinitions.TempFilePath))
            {
                _fileSystemBackend.CreateDirectory(ProductDefinitions.TempFilePath);
            }

            // The caller owns the returned file and must delete it.
            return _fileSystemBackend.WriteAllText(path, builder.ToString())
                ? path
                : string.Empty;
        }
    }
}

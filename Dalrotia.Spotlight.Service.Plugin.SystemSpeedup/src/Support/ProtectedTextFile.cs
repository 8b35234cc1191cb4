/*
 * Writes lines to a file that stays held open for the object's lifetime. The constructor creates
 * or truncates the file and keeps the stream open with only read sharing. WriteAllLines writes
 * from offset zero, and Dispose releases the handle. The factory is the exported way to get
 * instances.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    internal sealed class ProtectedTextFile : IProtectedTextFile
    {
        private readonly string _fileName;
        private FileStream _fileStream;

        private readonly ILogger _logger =
            LoggerFactory.GetLogger<ProtectedTextFile>(Component.General);

        internal ProtectedTextFile(string fileName)
        {
            _fileName = fileName;
            LockFile();
        }

        public void WriteAllLines(IEnumerable<string> lines, Encoding encoding)
        {
            _fileStream.Seek(0, SeekOrigin.Begin);
            // Disposing the writer also disposes _fileStream, so each instance takes one
            // WriteAllLines call and then must be disposed.
            using (var sw = new StreamWriter(_fileStream, encoding))
            {
                lines.ForEach(sw.WriteLine);
            }
        }

        public void Dispose()
        {
            UnlockFile();
        }

        private void LockFile()
        {
            _logger.Verbose("Locking file {FileName}", _fileName);
            // FileMode.Create empties an existing file at once. FileShare.Read lets others open
            // the file for reading but blocks other writers until UnlockFile runs.
            _fileStream = new FileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        private void UnlockFile()
        {
            _logger.Verbose("Unlocking file {FileName}", _fileName);
            _fileStream?.Dispose();
        }
    }

    [ExportEx(typeof(IProtectedTextFileFactory), IfAlreadyExported.AppendNotKeyed)]
    internal class ProtectedTextFileFactory : IProtectedTextFileFactory
    {
        public IProtectedTextFile Create(string fileName)
        {
            return new ProtectedTextFile(fileName);
        }
    }
}

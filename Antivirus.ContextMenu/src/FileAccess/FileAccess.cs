/*
 * Writes lines to a uniquely named file in the temp folder, one per line, and returns the bare
 * file name.
 */
using System.Collections.Generic;
using System.IO;

namespace Antivirus.ContextMenu.FileAccess
{
    internal class FileAccess : IFileAccess
    {
        public static IFileAccess Instance => new FileAccess();

        public string WriteToTempFile(IEnumerable<string> lines)
        {
            var tmpFileName = System.Guid.NewGuid().ToString() + "_av.txt";
            using (var outputFile = new StreamWriter(Path.Combine(Path.GetTempPath(), tmpFileName)))
            {
                foreach (var line in lines)
                {
                    outputFile.WriteLine(line);
                }
            }
            // Only the name is returned, so a reader must combine it with the temp folder path;
            // the writer is disposed first, so the file is closed by then.
            return tmpFileName;
        }
    }
}

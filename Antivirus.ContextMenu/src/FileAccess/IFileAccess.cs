/*
 * Stores lines in a temp file and returns its name.
 */
using System.Collections.Generic;

namespace Antivirus.ContextMenu.FileAccess
{
    public interface IFileAccess
    {
        string WriteToTempFile(IEnumerable<string> lines);
    }
}

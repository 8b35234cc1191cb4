/*
 * Starts a process-start builder for a given file.
 */
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Utils;

internal interface IProcessStarter
{
    IProcessStartBuilder WithFile(FileInfo fileInfo);
}

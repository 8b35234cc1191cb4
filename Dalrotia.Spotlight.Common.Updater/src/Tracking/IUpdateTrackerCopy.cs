/*
 * Produces a tracker copy inside a given folder and returns its file.
 */
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Tracking;

internal interface IUpdateTrackerCopy
{
    FileInfo Create(string folderPath);
}

/*
 * Downloads the file for an update and yields an optional local file.
 */
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Functional;
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Network;

public interface IUpdateDownloader
{
    Maybe<FileInfo> DownloadUpdate(UpdateInfo info);
}

/*
 * Creates an update downloader bound to the given path string.
 */
using Dalrotia.Spotlight.Common.Updater.Network;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

public interface IUpdateDownloaderFactory
{
    IUpdateDownloader Create(string path);
}

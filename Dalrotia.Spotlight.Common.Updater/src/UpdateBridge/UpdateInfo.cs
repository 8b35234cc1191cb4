/*
 * Immutable description of an available update: its component, the file name to save it under and
 * where to download it.
 */
using System;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    public sealed class UpdateInfo
    {
        public UpdateInfo(string componentId, string filename, Uri downloadUrl)
        {
            ComponentId = componentId;
            FileName = filename;
            DownloadUrl = downloadUrl;
        }

        public string FileName { get; }

        public Uri DownloadUrl { get; }

        public string ComponentId { get; }
    }
}

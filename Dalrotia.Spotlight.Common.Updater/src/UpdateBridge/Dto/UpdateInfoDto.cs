/*
 * Settable form of an update entry, written to and read back from the JSON cache by
 * UpdateInfoStorage.
 */
using System;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge.Dto
{
    public sealed class UpdateInfoDto
    {
        public string FileName { get; set; }

        public Uri DownloadUrl { get; set; }

        public string ComponentId { get; set; }
    }
}

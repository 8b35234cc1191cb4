/*
 * Cached update-check result: the entries plus the UTC time they were fetched, which
 * UpdateInfoProvider uses to judge expiry.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge.Dto
{
    public sealed class UpdateInfoStorageDto
    {
        public List<UpdateInfoDto> UpdateInfo { get; set; }

        public DateTime Time { get; set; }
    }
}

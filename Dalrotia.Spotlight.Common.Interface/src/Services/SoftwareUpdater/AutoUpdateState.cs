/*
 * Serializable holder for a single flag telling whether automatic updating is on.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    [Serializable]
    public class AutoUpdateState
    {
        public bool IsEnabled { get; set; }
    }
}

/*
 * Event arguments that record which source caused an updater setting to change.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SettingChangedSourceArgs : DefaultArgs
    {
        public SettingChangeSource Source { get; set; }
    }
}

/*
 * Telemetry arguments for a game booster list change: which list, what caused the change, the kind
 * of change and the affected item names.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryGameBoosterGameListChangedArgs : DefaultArgs
    {
        public GameListType ListType { get; set; }
        public GameListChangeSource ChangeSource { get; set; }
        public GameListChangeType ChangeType { get; set; }
        public ICollection<string> Items { get; set; }
    }
}

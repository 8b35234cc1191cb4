using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    /// <summary>
    /// One item to move to NewState; Id selects the stored boot item.
    /// </summary>
    [Serializable]
    public class BootApplyOptimizeItem
    {
        /// <summary>
        /// ID of the item (BootStoreItem.Id), can be different from the Item.Id field
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// BootStoreItemState to apply
        /// </summary>
        public BootStoreItemState NewState { get; set; }
    }

    [Serializable]
    public class BootApplyOptimizeArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }
        public List<BootApplyOptimizeItem> Items { get; set; }
        /// <summary>
        /// Records whether the change came from a smart scan or the optimizer.
        /// </summary>
        public ChangeOrigin Origin { get; set; }
    }

    /// <summary>
    /// Carries a whole item rather than an id and a target state.
    /// </summary>
    [Serializable]
    public class BootApplyOptimizeItemArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }
        public BootStoreItem Item { get; set; }
    }
}

using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class FirewallUsedArgs : DefaultArgs
    {
        /// <summary>
        /// True when the firewall was turned on.
        /// </summary>
        public bool TurnedOn { get; set; }
    }
}

/*
 * Event arguments recording what triggered the VPN GUI to open.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class VpnGuiOpenedArgs : DefaultArgs
    {
        public GuiOpenSource TriggerSource { get; set; }
    }
}

/*
 * Common shape of a dashboard state: the title label, the button command and an error flag.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    internal interface IState
    {
        public ILabel Title { get; }
        
        public StateCommand Command { get; }
        
        public bool HasError { get; }
    }
}

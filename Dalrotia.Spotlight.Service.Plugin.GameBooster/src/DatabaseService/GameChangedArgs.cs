/*
 * Event payload: the Game that was written and whether it was inserted rather than updated.
 */
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService
{
    internal class GameChangedArgs
    {
        public Game Data { get; set; }
        public bool IsNew { get; set; }
    }
}

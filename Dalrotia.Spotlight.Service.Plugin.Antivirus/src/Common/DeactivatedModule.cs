using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// A snoozed module as the enable timer keeps it in the database: the module value is the row
    /// Id, and DateTime.MinValue as the turn-on time means at the next session change.
    /// </summary>
    public class DeactivatedModule
    {
        public int Id { get; set; }

        public AntivirusModule Module { get; set; }

        public DateTime TurnOnDateTime { get; set; }
    }
}

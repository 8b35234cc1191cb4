/*
 * Tells whether an AMSI detection repeats an earlier one, so repeats can be skipped.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.Amsi
{
    internal interface IPreviousAmsiDetections
    {
        bool IsDuplicate(AmsiDetection detection);
    }
}

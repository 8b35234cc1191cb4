/*
 * Sets and reads the recurrence interval as a TimeSpan, and the setter reports success as a bool.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IAntivirusUpdateIntervalConfig
    {
        bool SetRecurrenceInterval(TimeSpan interval);

        TimeSpan GetRecurrenceInterval();
    }
}

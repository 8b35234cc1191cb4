/*
 * Turns modules off for a duration.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IAntivirusModuleEnableTimer
    {
        /// <summary>
        /// Reads and changes module state by raising these events to its subscribers, whose
        /// returned responses carry the result.
        /// </summary>
        event SetStatusEventHandler SetStatus;
        event GetStatusEventHandler GetStatus;

        void Add(AntivirusModule module, TimeSpan turnOffDuration);

        void Remove(AntivirusModule module);

        void Start();

        void Stop();

        void SessionChanged();
    }
}

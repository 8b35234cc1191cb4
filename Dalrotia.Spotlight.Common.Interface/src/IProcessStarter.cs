/*
 * Ways to start processes: fire-and-forget, start-and-wait with a timeout, and starting an
 * existing IProcess. Each method named Signed returns a ProcessStartResult, alone or inside a
 * Result next to an int, while StartAndForget returns only a bool.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IProcessStarter
    {
        Result<int, ProcessStartResult> StartAndWaitSigned(string fileName, string arguments, TimeSpan timeout, bool useShellExecute = false);

        bool StartAndForget(string fileName, string arguments);

        ProcessStartResult StartAndForgetSigned(string fileName, string arguments);

        ProcessStartResult StartSigned(IProcess process);

        Result<int, ProcessStartResult> StartSigned(string fileName, string arguments, bool startInUserContext = false);
    }
}

using System;
using System.Collections.Generic;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    public interface IJunkSmartScanner
    {
        event EventHandler<object> ItemFound;

        Action<string, bool> Log { get; set; }

        bool CalculateJunk(int sessionId, string userSid, IReadOnlyCollection<string> exclude, CancellationToken cancellationToken);
    }
}

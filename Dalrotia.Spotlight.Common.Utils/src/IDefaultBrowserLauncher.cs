using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Opens an address in the user's default browser; false when it could not be started.
    /// </summary>
    public interface IDefaultBrowserLauncher
    {
        bool Open(Uri uri);

        /// <summary>
        /// For the service: opens the address as the user of the given session.
        /// </summary>
        bool Open(Uri uri, uint sessionId);
    }
}

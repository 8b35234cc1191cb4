using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Opens a payment page in the user's default browser, in the current session or in the given
    /// one; returns whether the browser was started.
    /// </summary>
    public interface IBrowserPaymentUrlOpener
    {
        bool Open(Uri uri);

        bool Open(Uri uri, uint sessionId);
    }
}

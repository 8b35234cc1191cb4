using System;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration
{
    /// <summary>
    /// Fixing the remaining smart scan issues once the user has signed in (and, if asked, bought a
    /// licence).
    /// </summary>
    public interface IRemainingIssuesHandling
    {
        event Action ProceedFixRemaining;

        void FixRemainingAfterLogin(bool purchase);
    }
}

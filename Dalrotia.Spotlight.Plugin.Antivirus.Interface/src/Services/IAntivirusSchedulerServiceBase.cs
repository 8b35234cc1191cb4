/*
 * Contract whose only call reports whether the scheduler is password protected.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IAntivirusSchedulerServiceBase
    {
        PasswordProtectedResponse IsPasswordProtected();
    }
}

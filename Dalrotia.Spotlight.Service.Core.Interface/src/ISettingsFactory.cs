using System.Security.Principal;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Service.Core.Interface.Settings
{
    /// <summary>
    /// The service's settings: the machine-wide ones, and those of a Windows user (given, or the one
    /// of the active session, None when no user is logged on).
    /// </summary>
    public interface ISettingsFactory
    {
        GlobalSettings GetGlobal();

        ISettings GetUser(WindowsIdentity user);

        Maybe<ISettings> GetCurrentActiveUser();
    }
}

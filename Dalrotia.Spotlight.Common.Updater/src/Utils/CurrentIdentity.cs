/*
 * Answers whether the current Windows account is LocalSystem and whether it is in the built-in
 * Administrators role. Each call takes a fresh identity and disposes of it.
 */
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    [ExportEx(typeof(ICurrentIdentity))]
    internal sealed class CurrentIdentity : ICurrentIdentity
    {
        public bool IsSystemUser()
        {
            using (var id = WindowsIdentity.GetCurrent())
            {
                return id.IsSystem;
            }
        }

        public bool IsAdminUser()
        {
            using (var id = WindowsIdentity.GetCurrent())
            {
                var principal = new WindowsPrincipal(id);
                // Under UAC, a non-elevated token usually reports false here even for an
                // administrator account.
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}

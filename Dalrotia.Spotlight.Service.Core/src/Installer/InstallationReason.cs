/*
 * Lists installation reasons, User or Repair; User is zero and so is the default.
 */
namespace Dalrotia.Spotlight.Service.Core.Installer
{
    public enum InstallationReason
    {
        User,
        Repair
    }
}

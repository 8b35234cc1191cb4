/*
 * Tells whether the current identity is the system user or an administrator.
 */
namespace Dalrotia.Spotlight.Common.Updater.Utils;

public interface ICurrentIdentity
{
    bool IsSystemUser();
    bool IsAdminUser();
}

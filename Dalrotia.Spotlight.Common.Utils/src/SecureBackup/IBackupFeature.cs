/*
 * Reports whether the backup feature is enabled.
 */
namespace Dalrotia.Spotlight.Common.Utils.SecureBackup
{
    public interface IBackupFeature
    {
        bool IsEnabled();
    }
}

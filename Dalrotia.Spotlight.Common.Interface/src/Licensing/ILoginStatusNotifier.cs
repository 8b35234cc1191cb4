/*
 * Raises license activation failure and activation status reset notifications.
 */
namespace Dalrotia.Spotlight.Common.Interface.Licensing
{
    public interface ILoginStatusNotifier
    {
        void RaiseLicenseActivationFailed();
        void RaiseLicenseActivationStatusReset();
    }
}

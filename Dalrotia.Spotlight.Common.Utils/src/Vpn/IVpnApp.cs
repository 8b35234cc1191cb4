using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Vpn
{
    public interface IVpnApp
    {
        bool IsInstalled();
        Maybe<string> GetVersion();
        bool StartUi(bool startWithSettings = false);
    }
}

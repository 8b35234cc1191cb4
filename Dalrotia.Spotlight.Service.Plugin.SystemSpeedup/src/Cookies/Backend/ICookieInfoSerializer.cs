using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    public interface ICookieInfoSerializer
    {
        string ToString(CookieInfo input);

        CookieInfo FromString(string input);
    }
}

/*
 * A cookie record read from a file, adding no data or behavior to CookieInfo.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos
{
    public class FileCookieInfo : CookieInfo
    {
        public FileCookieInfo(string browserName, string domain, string name, string data, string fileName)
            : base(browserName, domain, name, data, fileName)
        {
        }
    }
}

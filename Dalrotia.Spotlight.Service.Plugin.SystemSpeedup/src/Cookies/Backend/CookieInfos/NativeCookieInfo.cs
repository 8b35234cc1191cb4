/*
 * A cookie record that, besides the base CookieInfo fields, stores a database format number, a
 * query string and a flag for treating it as a file.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos
{
    public class NativeCookieInfo : CookieInfo
    {
        public NativeCookieInfo(string browserName, string domain, string name, string data, string fileName,
            uint databaseFormat, string query, bool treatAsFile)
            : base(browserName, domain, name, data, fileName)
        {
            FileName = fileName;
            DatabaseFormat = databaseFormat;
            Query = query;
            TreatAsFile = treatAsFile;
        }

        public uint DatabaseFormat { get; set; }

        public string Query { get; set; }

        public bool TreatAsFile { get; set; }
    }
}

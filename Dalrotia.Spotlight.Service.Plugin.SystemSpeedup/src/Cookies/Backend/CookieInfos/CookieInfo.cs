/*
 * Defines the cookie records that cookie managers produce and that scanners, the serializer and
 * resolvers pass on. They are an abstract base holding browser, domain, name, data and source
 * file, plus a variant with extra database fields.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos
{
    /// <summary>
    /// Stores the info about a cookie (or cookies) retrieved from a Browser
    /// </summary>
    public abstract class CookieInfo
    {
        protected CookieInfo(string browserName, string domain, string name, string data, string fileName)
        {
            BrowserName = browserName;
            Domain = domain;
            Name = name;
            Data = data;
            FileName = fileName;
        }

        public string BrowserName { get; protected set; }

        public string Domain { get; protected set; }

        public string Name { get; protected set; }

        public string Data { get; protected set; }

        public string FileName { get; protected set; }
    }

    /// <summary>
    /// Adds a table name and a numeric entry id to the base fields. The serializer can round-trip
    /// it because it derives from CookieInfo in this assembly.
    /// </summary>
    public class DbCookieInfo : CookieInfo
    {
        public DbCookieInfo(string browserName, string domain,
                            string name, string data, string fileName,
                            string tableName, long entryId)
            : base(browserName, domain, name, data, fileName)
        {
            TableName = tableName;
            EntryId = entryId;
        }

        public string TableName { get; private set; }

        public long EntryId { get; private set; }
    }
}

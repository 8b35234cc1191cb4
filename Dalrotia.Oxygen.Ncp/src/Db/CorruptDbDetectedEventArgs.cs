namespace Dalrotia.Oxygen.Ncp.Db
{
    /// <summary>
    /// Corrupt DB Event Arguments.
    /// </summary>
    public class CorruptDbDetectedEventArgs
    {
        /// <summary>
        /// File system path to ncp.db file.
        /// </summary>
        public string DbPath { get; set; }
    }
}

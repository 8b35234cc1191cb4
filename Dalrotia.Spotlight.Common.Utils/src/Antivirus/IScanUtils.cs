namespace Dalrotia.Spotlight.Common.Utils.Antivirus
{
    /// <summary>
    /// The command-line scanner of the older antivirus product, used where the endpoint protection
    /// toolkit is not installed.
    /// </summary>
    public interface IScanUtils
    {
        bool IsAvScanInstalled();

        /// <summary>
        /// Empty when the older antivirus product is not installed.
        /// </summary>
        string GetAntivirusScanPath();
    }
}

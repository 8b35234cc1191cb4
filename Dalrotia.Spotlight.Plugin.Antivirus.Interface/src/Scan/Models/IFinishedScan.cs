namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// Scan has successfully finished
    /// </summary>
    public interface IFinishedScan : IScanSessionState
    {
        /// <summary>
        /// Scan result
        /// </summary>
        ScanFinishedDto Result { get; }
    }
}

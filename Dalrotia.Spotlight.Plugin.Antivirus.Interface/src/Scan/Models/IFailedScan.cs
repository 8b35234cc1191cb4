using System.Linq;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// Scan ended with an error 
    /// </summary>
    public interface IFailedScan : IScanSessionState
    {
        /// <summary>
        /// Retry the complete scan from the very beginning
        /// </summary>
        void Retry();
    }
}

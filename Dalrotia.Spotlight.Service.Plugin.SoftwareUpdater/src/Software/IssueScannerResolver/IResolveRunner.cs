namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Dalrotia.Spotlight.Common.Interface.Issues.Details;
    using Dalrotia.Spotlight.Service.Plugin.Interface;


    /// <summary>
    /// Runs updates for outdated-software issues.
    /// </summary>
    internal interface IResolveRunner
    {
        /// <summary>
        /// Resolves a list of issues of OutdatedSoftwareIssueDetail-type
        /// </summary>
        /// <param name="issues">List of issues, to be resolved. All items need to be of type "OutdatedSoftwareIssueDetail", otherwise an argument exception will be thrown</param>
        /// <param name="progress"> Optional - progress reporting instance</param>
        /// <returns>Resolve results for the selected list of issues</returns>
        Task<ResolveResults> ResolveAsync(IEnumerable<OutdatedSoftwareIssueDetail> issues, IProgress<ProgressEventArgs> progress = null);
    }
}

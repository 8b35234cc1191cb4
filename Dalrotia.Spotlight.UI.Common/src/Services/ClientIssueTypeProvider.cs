using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// The issue types the service's smart scanner supports, asked on each call; a change the
    /// service announces (a licence change) is passed on so callers ask again. A failed request
    /// gives no types.
    /// </summary>
    [ExportEx(typeof(IIssueTypeProvider))]
    internal sealed class ClientIssueTypeProvider : IIssueTypeProvider
    {
        private readonly ISmartScannerServiceClient _smartScanner;

        public ClientIssueTypeProvider(ISmartScannerServiceClient smartScanner)
        {
            _smartScanner = smartScanner;
            _smartScanner.SupportedIssueTypesChanged += (s, a) => SupportedIssueTypesChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler SupportedIssueTypesChanged;

        public IReadOnlyList<IssueType> GetSupportedIssueTypes() =>
            _smartScanner.GetSupportedIssueTypes().SupportedIssueTypes ?? new IssueType[0];
    }
}

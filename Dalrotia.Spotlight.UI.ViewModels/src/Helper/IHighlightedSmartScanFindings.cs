/*
 * Contract that receives smart scan findings to mark as highlighted. Set takes the whole sequence
 * in one call.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using DryIocAttributes;
using Serilog;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IHighlightedSmartScanFindings
    {
        void Set(IEnumerable<Finding> findings);
    }
}

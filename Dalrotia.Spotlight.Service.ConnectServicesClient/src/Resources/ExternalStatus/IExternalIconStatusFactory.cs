/*
 * Builds the external tray icon status from a read-only collection of findings and a license that
 * may be absent.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.ExternalStatus
{
    internal interface IExternalIconStatusFactory
    {
        ExternalSystrayIconStatus Create(IReadOnlyCollection<Finding> findings, Maybe<LicenseInformation> maybeLicense);
    }
}

/*
 * A plain list of outdated-software issue details, exported under its own type so the DryIoc
 * container can resolve it.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
  using System.Collections.Generic;

  using Dalrotia.Spotlight.Common.Interface.Issues.Details;

  using DryIocAttributes;

  [ExportEx(typeof(IssueStorage))]
  public sealed class IssueStorage : List<OutdatedSoftwareIssueDetail>
  {
  }
}

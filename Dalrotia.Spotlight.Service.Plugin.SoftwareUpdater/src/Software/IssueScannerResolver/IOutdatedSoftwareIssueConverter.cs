/*
 * Converts outdated-software issue details between the domain type and its DTO in both directions,
 * and builds the domain type from an ExtendedProduct.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    using Common.Interface.Issues.Details;
    using Common.Interface.Services.SoftwareUpdater;

    public interface IOutdatedSoftwareIssueConverter
    { 
        OutdatedSoftwareIssueDetail ToDomain(OutdatedSoftwareUpdaterIssueDetail dto);

        OutdatedSoftwareUpdaterIssueDetail ToDto(OutdatedSoftwareIssueDetail issue);
        OutdatedSoftwareIssueDetail ToDomain(ExtendedProduct dto);
    }
}

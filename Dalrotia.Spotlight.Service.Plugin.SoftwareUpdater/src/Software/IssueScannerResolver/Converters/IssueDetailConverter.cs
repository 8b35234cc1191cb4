/*
 * Converts outdated-software issue details to and from their database DTO, copying each field one
 * for one in both directions. Input of any other type matches nothing and falls to the null
 * default of MatchOrDefault, which becomes the returned Maybe. The icon is the one field whose
 * shape changes between the two forms.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver.DatabaseDataContracts;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver.Converters
{
    [ExportEx(typeof(IIssueDetailToDatabaseDtoConverter), IfAlreadyExported.Throw)]
    internal sealed class IssueDetailConverter : IIssueDetailToDatabaseDtoConverter
    {
        public Maybe<IIssueDetailDatabaseDto> Convert(IIssueDetail issueDetail)
        {
            // Icon is optional on the detail, so ValueOrDefault unwraps it into the plain byte
            // array that the DTO stores.
            var detail = issueDetail.AsMaybe()
                .OfType<OutdatedSoftwareIssueDetail>()
                .MatchOrDefault(detail =>
                    new OutdatedSoftwareDatabaseDto
                    {
                        Id = detail.Id,
                        State = detail.State,
                        DisplayName = detail.DisplayName,
                        Icon = detail.Icon.ValueOrDefault(),
                        CurrentVersion = detail.CurrentVersion,
                        NewVersion = detail.NewVersion,
                        UpdateSeverity = detail.UpdateSeverity
                    }
                , null);

            return detail;
        }

        public Maybe<IIssueDetail> Convert(IIssueDetailDatabaseDto databaseDto)
        {
            // The stored Icon array is passed to the constructor as is, and the other fields map
            // back by name.
            var detail = databaseDto.AsMaybe()
                .OfType<OutdatedSoftwareDatabaseDto>()
                .MatchOrDefault(obj =>
                    new OutdatedSoftwareIssueDetail(
                        id: obj.Id,
                        state: obj.State,
                        displayName: obj.DisplayName,
                        icon: obj.Icon,
                        currentVersion: obj.CurrentVersion,
                        newVersion: obj.NewVersion,
                        updateSeverity: obj.UpdateSeverity)
                , null);

            return detail;
        }
    }
}

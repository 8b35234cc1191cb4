/*
 * Converts issue details to database DTOs and back; each direction returns a Maybe, so a
 * conversion can yield no value.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public interface IIssueDetailToDatabaseDtoConverter
    {
        Maybe<IIssueDetailDatabaseDto> Convert(IIssueDetail issueDetail);

        Maybe<IIssueDetail> Convert(IIssueDetailDatabaseDto databaseDto);
    }
}

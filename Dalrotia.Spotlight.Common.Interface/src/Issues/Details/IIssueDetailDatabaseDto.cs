namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// Stored form of an issue detail; the IIssueDetailToDatabaseDtoConverter of its issue type
    /// turns it back into the detail.
    /// </summary>
    public interface IIssueDetailDatabaseDto
    {
    }
}

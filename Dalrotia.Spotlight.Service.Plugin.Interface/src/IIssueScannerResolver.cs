namespace Dalrotia.Spotlight.Service.Plugin.Interface
{
    /// <summary>
    /// One plug-in's scanner and resolver for the issue types it supports, as the service core
    /// collects them from the container.
    /// </summary>
    public interface IIssueScannerResolver : IIssueScanner, IIssueResolver, IIssueScannerResolverInfo
    {
    }
}

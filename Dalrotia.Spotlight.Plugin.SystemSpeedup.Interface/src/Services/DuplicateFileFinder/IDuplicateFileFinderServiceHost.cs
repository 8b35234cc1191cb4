namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder
{
    /// <summary>
    /// IDuplicateFileFinderServiceBase as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// </summary>
    public interface IDuplicateFileFinderServiceHost : IDuplicateFileFinderServiceBase
    {
    }
}

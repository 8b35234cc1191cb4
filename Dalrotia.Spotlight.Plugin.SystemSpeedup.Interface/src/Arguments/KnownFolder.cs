/*
 * Lists user folder choices, numbered 0 to 6, with None as zero.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum KnownFolder
    {
        None = 0,
        MyDownloads = 1,
        MyDocuments = 2,
        MyPictures = 3,
        MyMusic = 4,
        MyVideos = 5,
        Custom = 6
    }
}

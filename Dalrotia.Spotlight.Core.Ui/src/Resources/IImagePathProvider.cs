/*
 * Maps a resource key to an image path.
 */
namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    public interface IImagePathProvider
    {
        string GetImagePath(string resourceKey);
    }
}

/*
 * Maps an image resource key to the path text stored under it in application resources, falling
 * back to the "imgUndefined" resource when the key is missing.
 */
namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    using Dalrotia.Common.Guards;

    /// <inheritdoc/>
    public sealed class ImagePathProvider : IImagePathProvider
    {
        private readonly IAppResources _resources;

        public ImagePathProvider(IAppResources resources)
        {
            _resources = resources;
        }

        /// <inheritdoc/>
        public string GetImagePath(string resourceKey)
        {
            Guard.NotNull(resourceKey, nameof(resourceKey));
            // Find throws if the fallback key is also absent.
            return _resources.TryFind(resourceKey) ?? _resources.Find("imgUndefined");
        }
    }
}

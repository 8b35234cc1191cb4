using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.Converters
{
    /// <summary>
    /// Decodes the bytes of an image file (an extracted icon as PNG, a product icon) into an image
    /// the views can show. The image is read at once and frozen, so any thread may hand it on.
    /// </summary>
    public static class BytesToImageSourceConverter
    {
        /// <summary>
        /// None when there are no bytes.
        /// </summary>
        public static Maybe<ImageSource> Convert(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return Maybe<ImageSource>.None;
            }

            using (var stream = new MemoryStream(bytes))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}

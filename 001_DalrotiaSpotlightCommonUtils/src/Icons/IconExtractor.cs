using System.Drawing.Imaging;
using System.IO;
using Dalrotia.Functional;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Icons
{
    /// <summary>
    /// The first icon of a file, 32 pixels square, as PNG bytes.
    /// </summary>
    [ExportEx(typeof(IIconExtractor))]
    internal sealed class IconExtractor : IIconExtractor
    {
        private const int IconSize = 32;

        public Maybe<byte[]> GetIcon(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return Maybe<byte[]>.None;
            }

            using (var icon = FileIcon.GetIcon(filePath, 0, IconSize))
            {
                if (icon == null)
                {
                    return Maybe<byte[]>.None;
                }

                using (var bitmap = icon.ToBitmap())
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }
    }
}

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

            var png = FileIcon.GetPng(filePath, 0, IconSize);
            if (png == null)
            {
                return Maybe<byte[]>.None;
            }

            return png;
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.Icons
{
    /// <summary>
    /// Reads an icon out of a file (an executable, a library or an icon file) by the shell's
    /// default extraction.
    /// </summary>
    public static class FileIcon
    {
        /// <summary>
        /// The icon at index, size pixels square; null when the file has none there. The caller
        /// disposes it.
        /// </summary>
        public static Icon GetIcon(string path, uint index, int size)
        {
            var sizes = (uint)((size << 16) | size);
            if (NativeMethods.SHDefExtractIcon(path, (int)index, 0, out var large, out var small, sizes) != 0 || large == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                // FromHandle does not own the handle, so a copy is returned and the handle freed.
                return (Icon)Icon.FromHandle(large).Clone();
            }
            finally
            {
                NativeMethods.DestroyIcon(large);
                if (small != IntPtr.Zero)
                {
                    NativeMethods.DestroyIcon(small);
                }
            }
        }

        /// <summary>
        /// The icon at index, size pixels square, as PNG bytes; null when the file has none there.
        /// </summary>
        public static byte[] GetPng(string path, uint index, int size)
        {
            using (var icon = GetIcon(path, index, size))
            {
                if (icon == null)
                {
                    return null;
                }

                using (var bitmap = icon.ToBitmap())
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        private static class NativeMethods
        {
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            internal static extern int SHDefExtractIcon(string pszIconFile, int iIndex, uint uFlags, out IntPtr phiconLarge, out IntPtr phiconSmall, uint nIconSize);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool DestroyIcon(IntPtr hIcon);
        }
    }
}

using System;
using System.Windows.Media;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Common.Converters;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper
{
    /// <summary>
    /// Turns the icon the driver scan sends (a base64 image) into an image the driver list shows.
    /// </summary>
    [ExportEx]
    public class BitmapImageConverter
    {
        /// <summary>
        /// Null when the driver has no icon.
        /// </summary>
        public ImageSource Base64ToImage(string base64Image)
        {
            if (string.IsNullOrEmpty(base64Image))
            {
                return null;
            }

            return BytesToImageSourceConverter.Convert(Convert.FromBase64String(base64Image)).ValueOr((ImageSource)null);
        }
    }
}

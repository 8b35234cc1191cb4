/*
 * Binds an executable path to an image of its icon, falling back to a default application icon
 * when no icon can be loaded.
 */
using System;
using System.Windows.Data;
using System.Windows.Interop;
using System.Globalization;
using System.Windows;
using Dalrotia.Spotlight.Common.Utils.Icons;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class ExePathToIconConverter : IValueConverter
    {
          /// <summary>
          /// Built once per converter instance, so every failed lookup returns the same image
          /// object.
          /// </summary>
          private readonly ImageSource _defaultIcon;

        public ExePathToIconConverter()
        {
            _defaultIcon = GetDefaultIcon();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value is passed as null; the icon object is disposed when the block
            // ends, after the bitmap has been built from its handle.
            using (var iconObject = FileIcon.GetIcon(value as string, 0u, 72))
            {
                return iconObject == null ? _defaultIcon : Imaging.CreateBitmapSourceFromHIcon(iconObject.Handle, new Int32Rect(0, 0, iconObject.Width, iconObject.Height), System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) //added because of implementation of IValueConverter
        {
            throw new NotImplementedException();
        }

        private static ImageSource GetDefaultIcon()
        {
            // Needs Application.Current and the "imgDefaultAppIcon" resource at construction time;
            // the resource's string form is used as the image URI.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(Application.Current.TryFindResource("imgDefaultAppIcon").ToString()));
        }
    }
}

/*
 * Declares conversion of a software updater product icon into a WPF ImageSource.
 */
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters
{
    public interface IProductIconToImageConverter
    {
        ImageSource Convert(Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts.ProductIcon productIcon);
    }
}

/*
 * Code-behind that only loads the banner view's markup.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
	public partial class BannerView : ContainerControl
	{
		public BannerView()
		{
			InitializeComponent();
		}
	}
}

using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
	/// <summary>
	/// ItemsControl extended with automation peer support
	/// </summary>
	public class ItemsControlEx : ItemsControl
	{
		/// <summary>
		/// Creates a GenericAutomationPeer which derives from automation peers,
		/// allowing the UI element to require custom functionality to support UI automation or
		/// extend items container peers.
		/// </summary>
		/// <returns>An automation peer for this ItemsControlEx.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// Returning a GenericAutomationPeer exposes this control and its items to
			// accessibility tools and UI automation.
			return new GenericAutomationPeer(this);
		}
	}
}

/*
 * Immutable value holding a localized text id, an optional tooltip id and an automation id,
 * compared by value, so two labels with the same three strings are equal.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
	public class Label : ILabel
	{
		public Label(string locId, string automationId, string tooltipLocId = null)
		{
			LocId = locId;
			TooltipLocId = tooltipLocId;
			AutomationId = automationId;
		}

		public string LocId { get; }

		public string TooltipLocId { get; }

		public string AutomationId { get; }

		public override bool Equals(object obj)
		{
			if (!(obj is Label c))
			{
				return false;
			}
			return Equals(LocId, c.LocId) && Equals(AutomationId, c.AutomationId) && Equals(TooltipLocId, c.TooltipLocId);
		}

		public override int GetHashCode()
		{
			// Hashes the same three fields that Equals compares, so equal labels always give the
			// same hash.
			return (LocId, AutomationId, TooltipLocId).GetHashCode();
		}
	}
}

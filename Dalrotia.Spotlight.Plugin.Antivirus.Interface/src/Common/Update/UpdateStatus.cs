/*
 * Update progress as a current step out of a total step count.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update
{
	public struct UpdateStatus
	{
		public int CurrentStep { get; set; }
		public int TotalSteps { get; set; }
	}
}

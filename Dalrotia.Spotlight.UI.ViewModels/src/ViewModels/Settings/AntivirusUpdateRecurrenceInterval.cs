namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    /// <summary>
    /// The antivirus update intervals the update settings page offers.
    /// </summary>
    public enum AntivirusUpdateRecurrenceInterval
    {
        Minutes30,
        Minutes60,
        Hours2,
        Hours6,
        Hours12
    }
}

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Specifies the tuning rule flags numbers.
    /// </summary>
    public enum TuningRuleFlag
    {
        /// <summary>
        /// Ignore the tuning rule if the updated Info.xml has different types.
        /// </summary>
        IgnoreWhenWrongType = 0,
        IgnoreRuleWhenUnavailable = 1
    }
}

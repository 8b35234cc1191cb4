namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Creates tuning rule components.
    /// </summary>
    public interface ITuningRuleComponentFactory
    {
        /// <summary>
        /// Builds one component from one split rule line.
        /// </summary>
        TuningRuleComponent Create(string[] ruleData);
    }
}

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// None is -1, so Current is 0 and default(PrivacyLevel) is Current, not None. Values travel as
    /// numbers, so keep the member order.
    /// </summary>
    public enum PrivacyLevel
    {
        None = -1,
        /// <summary>
        /// The rules have been applied without modification.
        /// </summary>
        Current,
        /// <summary>
        /// The rules are as in "Info.xml".
        /// </summary>
        Recommended,
        /// <summary>
        /// The rules are as in "Forcefield.xml".
        /// </summary>
        Enhanced,
        /// <summary>
        /// The rules have been modified without specifying the Title and the Description in an XML-file.
        /// </summary>
        Custom,
        /// <summary>
        /// The rules are as applied by the installer.
        /// </summary>
        Initial,
        /// <summary>
        /// Changes that have been made by the user but haven't been applied yet.
        /// </summary>
        CurrentChanged,
        Unknown,
        Undefined,
        Default,
        Off,
        Medium,
        Top = 12,
        SecureRecommended,
        HardenSystem,
        UserDefined,
        Factory,
        /// <summary>
        /// The strictest level the service compares with when none is saved, the one the rules file
        /// fills as Top.
        /// </summary>
        High = Top
    }

    public enum PrivacyProfileMode
    {
        /// <summary>
        /// None is 0, so an unset mode defaults to None.
        /// </summary>
        None,
        /// <summary>
        /// Simple mode.
        /// </summary>
        Simple,
        /// <summary>
        /// Expert mode.
        /// </summary>
        Expert,
        Unknown,
        Auto,
        Set,
        Beginner,
        Advanced,
        Recommended,
        Custom,
        Prevention,
        SpotlightUi
    }
}

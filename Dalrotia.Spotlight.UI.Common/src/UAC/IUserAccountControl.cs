namespace Dalrotia.Spotlight.UI.Common.UAC
{
    /// <summary>
    /// Provides services for working with User Account Control component.
    /// </summary>
    public interface IUserAccountControl
    {
        /// <summary>
        /// Check, whether OS is Windows Vista or later, and if UAC is enabled.
        /// </summary>
        /// <returns>True, if UAC is available.</returns>
        bool IsAvailable();

        /// <summary>
        /// Check, whether current process token has elevated privileges.
        /// </summary>
        bool IsElevated();

        /// <summary>
        /// Ask for confirmation in case, when current process is not running with elevated privileges.
        /// </summary>
        /// <returns>True, if user consent is fine, false otherwise</returns>
        bool ConfirmElevation();

        /// <summary>
        /// forceUAC requests the prompt even when it would otherwise be skipped.
        /// </summary>
        bool ConfirmElevation(bool forceUAC);
    }
}

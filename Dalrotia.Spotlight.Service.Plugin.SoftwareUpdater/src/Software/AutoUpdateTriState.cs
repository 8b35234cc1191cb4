namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    /// <summary>
    /// This defines auto update states that software updater can have. 
    /// The system integrator can set software updater to be disabled or enabled or he may not have required license and with that 
    /// he can set the state to disabled as not licensed. When he sets it to disabled as not licensed then the user is not able to enable it by himself.
    /// </summary>
    public enum AutoUpdateTriState
    {
        /// <summary>
        /// When DisabledAsNotLicensed is set, the user cannot switch auto update on themselves.
        /// </summary>
        Disabled,
        Enabled,
        DisabledAsNotLicensed,
        DisabledAsUser = Disabled
    }
}

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System;
    using Common.Interface.Arguments.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater;

    /// <summary>
    /// This interface send events when something is changed in the auto update system. This interface can notify the property changes via <see cref="StateChanged"/> event. One can also get or set 
    /// value via <see cref="GetState"/> and <see cref="SetState"/> method.
    /// </summary>
    public interface IAutoUpdateStateController
    {
        /// <summary>
        /// This event is triggered when some change in the auto update property is occured.
        /// </summary>
        event EventHandler<AutoUpdateState> StateChanged;

        /// <summary>
        /// This method will return the current value of the auto update system property.
        /// </summary>
        /// <returns><see cref="AutoUpdateState"/>.</returns>
        AutoUpdateState GetState();

        /// <summary>
        /// This method will set the new state for the auto update system. 
        /// </summary>
        /// <param name="newState">It is a new value of <see cref="AutoUpdateState"/> to set.</param>
        /// <param name="source">It is a change source defined by <see cref="SettingChangeSource"/>.</param>
        void SetState(AutoUpdateState newState, SettingChangeSource source);
    }
}

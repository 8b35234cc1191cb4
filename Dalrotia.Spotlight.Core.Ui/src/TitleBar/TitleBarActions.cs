namespace Dalrotia.Spotlight.Core.Ui.TitleBar
{
    using System;

    [Flags]
    public enum TitleBarActions
    {
        None = 0,

        Minimize = 1 << 0,

        Restore = 1 << 1,

        Close = 1 << 2,

        /// <summary>
        /// Default combines the three window buttons: 1 | 2 | 4 = 7; NavigateBack and NewRelease
        /// are opt-in.
        /// </summary>
        Default = Minimize | Restore | Close,

        NavigateBack = 1 << 3,

        NewRelease = 1 << 4,

        Shield = 1 << 5,

        Settings = 1 << 6,

        HelpMenu = 1 << 7,

        Reload = 1 << 8,

        RemainingDaysAlert = 1 << 9,

        LogoCentered = 1 << 10,

        CloseDelayed = 1 << 11,

        Dismiss = 1 << 12,

        Empty = None,

        CloseOnly = Close,

        /// <summary>
        /// Every button of a main page: the window buttons, shield, settings and help; the opt-in
        /// NavigateBack and NewRelease are not part of it.
        /// </summary>
        All = Default | Shield | Settings | HelpMenu,

        LogoCenteredCloseButton = LogoCentered | Close,

        LogoCenteredCloseButtonDelayed = LogoCenteredCloseButton | CloseDelayed,

        LogoCenteredDismissButton = LogoCentered | Dismiss
    }
}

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

        NewRelease = 1 << 4
    }
}

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// Contains all available native libraries.
    /// </summary>
    public enum NativeLibrary
    {
        /// <summary>
        /// The native library used to manage games (name, icon, session).
        /// </summary>
        GameBooster,

        /// <summary>
        /// The native library used for backing up user specific source locations.
        /// </summary>
        Backup,
    }
}

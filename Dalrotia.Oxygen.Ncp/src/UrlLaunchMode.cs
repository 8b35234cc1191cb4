namespace Dalrotia.Oxygen.Ncp
{
    public enum UrlLaunchMode
    {
        /// <summary>
        /// No launch mode specified, will use default browser for better subscription chances
        /// </summary>
        Unspecified,

        /// <summary>
        /// External browser
        /// </summary>
        External,

        /// <summary>
        /// Internal browser
        /// </summary>
        Internal
    }
}

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal
{
    /// <summary>
    /// The privacy app contract
    /// </summary>
    internal interface IPrivacyPalApp
    {
        /// <summary>
        /// Gets a value indicating whether the application It's installed.
        /// </summary>
        bool IsInstalled { get; }

        /// <summary>
        /// Gets the install path.
        /// </summary>
        string InstallPath { get; }

        /// <summary>
        /// Starts the app with its parameter.
        /// </summary>
        /// <param name="parameter"></param>
        void Start(string parameter);
    }
}

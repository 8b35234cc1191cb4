using System.Globalization;
using System.Resources;

namespace Antivirus.ContextMenu.Resources
{
    /// <summary>
    /// The menu texts, looked up for the thread's UI culture (Antivirus_ContextMenu_Text.resx holds
    /// the neutral, English ones).
    /// </summary>
    internal class Antivirus_ContextMenu_Text
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Antivirus.ContextMenu.Resources.Antivirus_ContextMenu_Text", typeof(Antivirus_ContextMenu_Text).Assembly);

        internal static string AvScanFiles => ResourceManager.GetString(nameof(AvScanFiles), CultureInfo.CurrentUICulture);
    }
}

using System.Drawing;

namespace Antivirus.ContextMenu.Resources
{
    /// <summary>
    /// The images of the menu, embedded in this assembly.
    /// </summary>
    internal class Resources
    {
        internal static Icon logo
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("Antivirus.ContextMenu.Resources.logo.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}

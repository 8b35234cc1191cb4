using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    /// <summary>
    /// Base of the main window's content view (049 MainContentView).
    /// </summary>
    public class MainContentControl : UserControl
    {
    }
}

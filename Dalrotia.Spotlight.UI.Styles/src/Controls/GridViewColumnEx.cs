/*
 * Adds a plain Stretch flag to a GridView column; nothing here acts on it.
 */
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    public class GridViewColumnEx : GridViewColumn
    {
        public bool Stretch { get; set; }
    }
}

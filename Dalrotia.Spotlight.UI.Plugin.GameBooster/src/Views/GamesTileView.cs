using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Views
{
    /// <summary>
    /// The games dashboard's tile layout: a list view without grid columns, whose items are laid out
    /// as a plain list box lays them out.
    /// </summary>
    public class GamesTileView : ViewBase
    {
    }
}

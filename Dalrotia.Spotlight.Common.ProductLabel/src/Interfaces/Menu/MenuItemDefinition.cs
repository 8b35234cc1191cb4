using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    /// <summary>
    /// Describes one menu entry; defaults give a vertically stacked, selectable, animated entry 48
    /// high.
    /// </summary>
    public class MenuItemDefinition
    {
        public MenuItemType ItemType { get; set; }

        public Category Category { get; set; }

        public string Name { get; set; }
        public Orientation IconStacking { get; set; } = Orientation.Vertical;

        public string IconId { get; set; }

        public string TextId { get; set; }

        public bool IsDefaultSelected { get; set; }

        /// <summary>
        /// Defaults to true, so an entry opts out of selection by setting this false.
        /// </summary>
        public bool AllowsSelection { get; set; } = true;

        /// <summary>
        /// Current margin of the menu text
        /// </summary>
        public Thickness TextMargin { get; set; } = new Thickness(0, 10, 0, 0);

        /// <summary>
        /// Current height of the menu item entry(icon and text)
        /// </summary>
        public int EntryHeight { get; set; } = 48;

        /// <summary>
        /// Key to provide name of the provider used to define runtime visibility of the menu entry
        /// </summary>
        public string RuntimeVisibilityProvider { get; set; }

        /// <summary>
        /// Specifies if icon/text of the menu entry provides animation when view's content appears/disappears
        /// </summary>
        public bool AllowsContentAnimation { get; set; } = true;
    }
}

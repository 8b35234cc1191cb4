/*
 * Load and Save both work on a caller-supplied list of quick action tiles.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix
{
    public interface IQuickActionConfiguration
    {
        void Load(IList<QuickActionTileItem> tiles);

        void Save(IList<QuickActionTileItem> tiles);
    }
}

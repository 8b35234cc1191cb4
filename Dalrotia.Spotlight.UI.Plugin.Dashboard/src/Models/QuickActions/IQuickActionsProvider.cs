/*
 * Returns the quick actions that match the given ids.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models.QuickActions
{
    public interface IQuickActionsProvider
    {
        IEnumerable<IQuickAction> GetByIds(params string[] actionIds);
    }
}

/*
 * Looks up quick actions by name or by the KnownQuickActions enum of this namespace, and lists all
 * the items it holds.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.UI.Plugin.Interface;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix
{
    public interface IQuickActionStore
    {
        IQuickAction Get(string quickActionName);

        IQuickAction Get(KnownQuickActions quickAction);

        IEnumerable<IQuickAction> Items { get; }
    }
}

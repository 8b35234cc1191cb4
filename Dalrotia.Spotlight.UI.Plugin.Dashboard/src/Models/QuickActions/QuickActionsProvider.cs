/*
 * Looks up quick actions by id in the set injected at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models.QuickActions
{
	[ExportEx(typeof(IQuickActionsProvider))]
	internal class QuickActionsProvider : IQuickActionsProvider
	{
		private readonly ICollection<IQuickAction> _actions;

		public QuickActionsProvider(IEnumerable<IQuickAction> actions)
		{
			// Copied once so that later lookups do not enumerate the injected sequence again.
			_actions = actions.ToArray();
		}

		public IEnumerable<IQuickAction> GetByIds(params string[] actionIds)
		{
			// Results follow the order of the requested ids. An unknown id yields nothing, a
			// repeated id yields its action again, and if several actions share one id all are
			// returned. The guard on the ids runs at once, but the matching runs only when the
			// result is enumerated.
			return actionIds.NotNullOrEmpty("actionIds").SelectMany(id => _actions.Where(action => action.Id == id));
		}
	}
}

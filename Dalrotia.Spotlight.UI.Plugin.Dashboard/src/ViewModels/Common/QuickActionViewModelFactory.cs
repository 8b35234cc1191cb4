using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models.QuickActions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common
{
    /// <summary>
    /// One view model for each quick action the provider has for the ids, in the order of the ids.
    /// </summary>
    [ExportEx(typeof(IQuickActionViewModelFactory))]
    internal sealed class QuickActionViewModelFactory : IQuickActionViewModelFactory
    {
        private readonly IQuickActionsProvider _provider;
        private readonly ITranslator _translator;

        public QuickActionViewModelFactory(IQuickActionsProvider provider, ITranslator translator)
        {
            _provider = provider;
            _translator = translator;
        }

        public IEnumerable<IQuickActionViewModel> Create(params string[] actionIds)
        {
            return _provider.GetByIds(actionIds)
                            .Select(action => new QuickActionViewModel(action, _translator))
                            .ToArray();
        }
    }
}

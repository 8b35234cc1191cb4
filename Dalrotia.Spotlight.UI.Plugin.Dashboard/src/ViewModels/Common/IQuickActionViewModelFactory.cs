/*
 * Creates bindable quick action view models for the given action ids.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common
{
    public interface IQuickActionViewModelFactory
    {
        IEnumerable<IQuickActionViewModel> Create(params string[] actionIds);
    }
}

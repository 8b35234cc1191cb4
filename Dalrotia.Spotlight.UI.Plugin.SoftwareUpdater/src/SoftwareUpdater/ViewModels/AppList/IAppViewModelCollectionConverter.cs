/*
 * Builds a single AppViewModelCollection from a sequence of ExtendedProduct records in one Convert
 * call.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
    public interface IAppViewModelCollectionConverter
    {
        AppViewModelCollection Convert(IEnumerable<ExtendedProduct> products);
    }
}

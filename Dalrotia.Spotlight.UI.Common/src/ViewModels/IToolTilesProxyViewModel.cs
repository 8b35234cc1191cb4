/*
 * Exposes a default view-model type and a method that makes it active.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    public interface IToolTilesProxyViewModel
    {
        Type DefaultViewModel { get; }

        void SetDefaultActive();
    }
}

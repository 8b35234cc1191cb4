/*
 * Opens a URL through the application's own UI launcher instead of an external browser.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Spotlight.Service.Core.Utils;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IInternalUrlLaunchStrategy))]
    [TransientReuse]
    internal sealed class InternalUrlLaunchStrategy : IInternalUrlLaunchStrategy
    {
        private readonly IUiLauncher _uiLauncher;

        public InternalUrlLaunchStrategy(IUiLauncher uiLauncher)
        {
            this._uiLauncher = uiLauncher;
        }

        /// <summary>
        /// The result is whatever TryOpenUrl reports.
        /// </summary>
        public bool TryLaunch(Uri uri)
        {
            return this._uiLauncher.TryOpenUrl(uri);
        }
    }
}

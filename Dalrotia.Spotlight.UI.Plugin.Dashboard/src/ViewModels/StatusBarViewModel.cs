using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels
{
    /// <summary>
    /// Shows the status handler that claims each combined status of the health monitor. A handler
    /// without a fix or link action shows no command for it.
    /// </summary>
    [ExportEx(typeof(IStatusBarViewModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class StatusBarViewModel : DisposableViewModel, IStatusBarViewModel
    {
        private readonly ICommand _fixCommand;
        private readonly ICommand _linkCommand;
        private StatusHandler _handler;

        public StatusBarViewModel(IHealthMonitor healthMonitor, IHandlersChain handlers)
        {
            _fixCommand = new AsyncCommand(() => _handler.FixAction());
            _linkCommand = new AsyncCommand(() => _handler.LinkAction());
            AddAnchor(healthMonitor.Feed.Subscribe(status => Show(handlers.Chain.Handle(status))));
        }

        public StatusBarStyle Style => _handler?.Style ?? StatusBarStyle.None;

        public string Title => _handler?.Title ?? string.Empty;

        public string SubTitle => _handler?.SubTitle ?? string.Empty;

        public string ButtonText => _handler?.ButtonText ?? string.Empty;

        public ICommand ButtonCommand => _handler?.FixAction == null ? null : _fixCommand;

        public string LinkButtonText => _handler?.LinkButtonText ?? string.Empty;

        public ICommand LinkButtonCommand => _handler?.LinkAction == null ? null : _linkCommand;

        private void Show(StatusHandler handler)
        {
            _handler = handler;

            // The handler's texts may differ for the same handler, so every property is read again.
            RaisePropertyChanged(string.Empty);
        }
    }
}

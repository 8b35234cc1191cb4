/*
 * Base for inbox message actions, turning a command call into optional telemetry followed by the
 * subclass's action. The command's parameter is an event name. A non-empty name sends a telemetry
 * event first, and for the two known inbox event names the action name is added as a button-click
 * or command property. The action runs afterwards in every case. Language changes raise
 * PropertyChanged for Description so that bound text is translated again.
 */
using System;
using System.Reactive;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    internal abstract class MessageActionViewModel : DisposableViewModel, IMessageActionViewModel
    {
        private readonly ITelemetry _telemetry;
        public abstract string Description { get; }

        protected abstract string ActionName { get; }
        protected abstract void ExecuteAction();

        protected MessageActionViewModel(ITelemetry telemetry, ITranslationManager translationManager)
        {
            _telemetry = telemetry;

            Command = new DelegateCommand<string>(
                eventName =>
                {
                    // A null or empty parameter skips telemetry but still runs the action.
                    if (!string.IsNullOrEmpty(eventName))
                    {
                        CreateTelemetryEvent(eventName).Send();
                    }

                    ExecuteAction();
                });

            AddAnchor(translationManager.LanguageChangeFeed.Subscribe(RefreshTranslation));
        }

        public ICommand Command { get; }

        private void RefreshTranslation(Unit _) => RaisePropertyChanged(nameof(Description));

        private ITelemetryEvent CreateTelemetryEvent(string eventName)
        {
            var telemetryEvent = _telemetry.CreateEvent(eventName);
            switch (eventName)
            {
                case "Spotlight Inbox Button Click":
                    return telemetryEvent.WithProperty(TelemetryProperties.ButtonClick(ActionName));

                case "Spotlight Inbox Context Menu Click":
                    return telemetryEvent.WithProperty(TelemetryProperties.Command(ActionName));

                // Any other event name is sent without the action-name property.
                default:
                    return telemetryEvent;
            }
        }
    }
}

/*
 * A dashboard quick action that offers the identity assistant. Its title, description and button
 * text are fixed labels held in BehaviorSubjects, so each subscriber gets the current label at
 * once. The error feed starts as false and is never changed in this class. Its command pairs a
 * telemetry click with running the injected open-identity-assistant command.
 */
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles;
using DryIocAttributes;
using System;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IQuickAction))]
    internal class IdentityAssistantQuickAction : IQuickAction
    {
        private readonly IOpenIdentityAssistantCommand _identityAssistantCommand;

        public IObservable<ILabel> TitleFeed { get; } =
            new BehaviorSubject<ILabel>(new Label("QuickActionIdentityAssistantTitle", "QuickActionIdentityAssistantTitle"));

        public IObservable<ILabel> DescriptionFeed { get; } =
            new BehaviorSubject<ILabel>(new Label("QuickActionIdentityAssistantDescription", "QuickActionIdentityAssistantDescription"));

        public IObservable<ILabel> CommandFeed { get; } =
            new BehaviorSubject<ILabel>(new Label("QuickActionIdentityAssistantBtn", "QuickActionIdentityAssistantButton"));

        /// <summary>
        /// No code in this class pushes a new value, so subscribers see only the initial false.
        /// </summary>
        public IObservable<bool> HasErrorFeed { get; } =
            new BehaviorSubject<bool>(false);

        public IdentityAssistantQuickAction(IDashboardTelemetry telemetry,
            IOpenIdentityAssistantCommand identityAssistantCommand)
        {
            _identityAssistantCommand = identityAssistantCommand;
            // TrackedCommand.Create receives the telemetry callback and Execute. The order and
            // conditions for calling them are left to TrackedCommand.
            Command = TrackedCommand.Create(() => telemetry.ButtonClick("OpenIdentityAssistantCommand"), Execute);
        }

        public string Id { get; } = "IdentityAssistant";

        public string IconId { get; } = "imgPrivacyIdentityAssistantTile";

        public ICommand Command { get; }

        public bool IsExternal => false;

        private void Execute()
        {
            // Passes null, so the target command gets no parameter.
            _identityAssistantCommand.Execute(null);
        }
    }
}

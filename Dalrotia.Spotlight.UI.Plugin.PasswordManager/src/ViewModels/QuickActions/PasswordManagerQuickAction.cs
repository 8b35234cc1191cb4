/*
 * Offers the password manager as a dashboard quick action with fixed labels and icon. Its command
 * records a button click through dashboard telemetry and runs a password manager command from the
 * factory.
 */
using System;
using System.Reactive.Subjects;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.QuickActions
{
    [ExportEx(typeof(IQuickAction), IfAlreadyExported.AppendNotKeyed)]
    internal class PasswordManagerQuickAction : IQuickAction
    {
        private readonly IOpenPasswordManagerCommandFactory _openPasswordManagerCommandFactory;
        /// <summary>
        /// A BehaviorSubject hands its current value to each new subscriber at once. This class
        /// never pushes another value, so the title, description, button label and error flag stay
        /// constant.
        /// </summary>
        public IObservable<ILabel> TitleFeed { get; } = new BehaviorSubject<ILabel>(new Label("PasswordManagerQuickActionTitle", "QuickActionPasswordManagerTitle"));
        public IObservable<ILabel> DescriptionFeed { get; } = new BehaviorSubject<ILabel>(new Label("PasswordManagerQuickActionDescription", "QuickActionPasswordManagerDescription"));
        public IObservable<ILabel> CommandFeed { get; } = new BehaviorSubject<ILabel>(new Label("PasswordManagerQuickActionButton", "QuickActionPasswordManagerButton"));
        public IObservable<bool> HasErrorFeed { get; } = new BehaviorSubject<bool>(false);

        public PasswordManagerQuickAction(
            IDashboardTelemetry telemetry,
            IOpenPasswordManagerCommandFactory openPasswordManagerCommandFactory)
        {
            _openPasswordManagerCommandFactory = openPasswordManagerCommandFactory;
            Command = TrackedCommand.Create(() => telemetry.ButtonClick("OpenPasswordManagerCommand"), Execute);
        }

        public string Id => "PasswordManager";

        public string IconId => "imgPrivacyPasswordManagerTile";

        public ICommand Command { get; }

        public bool IsExternal => false;

        private void Execute()
        {
            // A new command is created on every run and executed with a null parameter.
            _openPasswordManagerCommandFactory.Create().Execute(null);
        }
    }
}

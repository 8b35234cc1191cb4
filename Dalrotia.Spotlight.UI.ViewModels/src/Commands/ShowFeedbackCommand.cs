/*
 * Opens the feedback dialog. ExecuteAsync starts the feedback flow with a source taken from the
 * parameter and lets the feedback view model prepare itself. It then shows that view model through
 * the message box service and completes.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Feedback;
using DryIocAttributes;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    public class ShowFeedbackCommand : IAppCommand
    {
        /// <summary>
        /// The injected view model is kept for the command's lifetime, so repeated executions show
        /// this same instance.
        /// </summary>
        private readonly FeedbackViewModel _feedbackViewModel;
        private readonly IMessageBox _messageBox;
        private readonly IFeedbackFlow _feedbackFlow;

        public ShowFeedbackCommand(
            IMessageBox messageBox,
            IFeedbackFlow feedbackFlow,
            FeedbackViewModel feedbackViewModel)
        {
            _messageBox = messageBox;
            _feedbackFlow = feedbackFlow;
            _feedbackViewModel = feedbackViewModel;
        }

        public string Name => nameof(ShowFeedbackCommand);

        public async Task ExecuteAsync(string parameter)
        {
            // A null or unparseable parameter starts the flow with FeedbackSource.General instead
            // of failing.
            _feedbackFlow.Start(Enum.TryParse(parameter, out FeedbackSource source) ? source : FeedbackSource.General);
            // Preparation runs before Show, so the view model is ready by the time the message box
            // displays it.
            _feedbackViewModel.OnShowView(null);
            _messageBox.Show(_feedbackViewModel);
            await Task.CompletedTask;
        }
    }
}

/*
 * Hosts the feedback pages as a proxy view model. It starts on the experience page and switches to
 * the done page on request. It subscribes to the feedback flow's state stream, and on every
 * non-idle state after the first emission it closes the message box and starts hiding the current
 * main content view. The subscription is registered for disposal with the view model. Moving to
 * the done page fades in downward, while every other page change moves upward without animation.
 */
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Prism.Commands;
using System;
using System.Windows.Input;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Feedback
{
    [Export]
    [Export(typeof (IFeedbackViewModel))]
    public sealed class FeedbackViewModel : ProxyViewModel, IFeedbackViewModel
    {
        private readonly IMainContent _content;
        private readonly IMessageBox _messageBox;
        private readonly IViewResolver _viewResolver;

        public FeedbackViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IMainContent content,
            IMessageBox messageBox,
            IFeedbackFlow flow)
            : base(telemetryService, translator, viewResolver)
        {
            _viewResolver = viewResolver;
            _content = content;
            _messageBox = messageBox;

            CloseCommand = new DelegateCommand(flow.End);

            // Skip(1) drops the first value the stream emits, so only later state changes act on
            // the view.
            RegisterDisposable(flow.State.Skip(1).Subscribe(OnCurrentFeedbackChanged));
        }

        public ICommand CloseCommand { get; }

        public void NavigateToDonePage()
        {
            SetActivePage<FeedbackDoneViewModel>();
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // A view is recognised as the done page by comparing its type name with the view key
            // resolved for the done view model. A null view falls to the else branch.
            if (newView?.GetType().Name == _viewResolver.GetViewKey<FeedbackDoneViewModel>())
            {
                direction = Direction.Down;
                animation = AnimationType.FadeIn;
            }
            else
            {
                direction = Direction.Up;
                animation = AnimationType.NoAnimation;
            }
        }

        protected override void InitializeView()
        {
            SetActivePage<FeedbackExperienceViewModel>();
        }

        private void OnCurrentFeedbackChanged(FeedbackFlowState state)
        {
            // An idle state leaves the view alone. Any other state closes an open message box
            // before the view starts hiding.
            if (state == FeedbackFlowState.Idle) return;

            _messageBox.Close();

            OnStartHidingView(_content.CurrentView);
        }
    }
}

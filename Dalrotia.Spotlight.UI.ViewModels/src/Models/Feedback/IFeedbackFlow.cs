using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.UI.ViewModels.Models.Feedback
{
    public enum FeedbackFlowState
    {
        Inactive,
        Started,
        Idle
    }

    /// <summary>
    /// The customer feedback dialog's flow: started from the title bar or after a smart scan,
    /// filled in by the dialog pages, sent when it ends.
    /// </summary>
    public interface IFeedbackFlow
    {
        IReactiveProperty<FeedbackFlowState> State { get; }

        IReactiveProperty<bool> CanStart { get; }

        /// <summary>
        /// True while the user has not yet been asked for feedback after a smart scan.
        /// </summary>
        bool IsDueToAskForFeedback { get; }

        void Start(FeedbackSource source);

        void Update(Action<CustomerFeedback> update);

        void End();
    }

    /// <summary>
    /// What the user entered in the feedback dialog.
    /// </summary>
    public sealed class CustomerFeedback
    {
        public int Rating { get; set; }

        public string Comments { get; set; }

        public bool WasCompleted { get; set; }
    }
}

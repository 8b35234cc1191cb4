/*
 * Collects a rating and free-text comments on the feedback page, writing each change straight into
 * the shared feedback flow. Finishing is allowed only once a positive rating is set. Finishing
 * marks the flow completed and asks the parent feedback view model to show the done page. Both
 * inputs are reset each time the view is shown.
 */
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Feedback
{
    [Export]
    public class FeedbackExperienceViewModel : ViewModel
    {
        private readonly IFeedbackFlow _flow;
        private readonly IFeedbackViewModel _feedbackViewModel;

        private string _comments;
        private bool _isRatingEntered;
        private int _rating;

        public FeedbackExperienceViewModel(IFeedbackFlow flow, IFeedbackViewModel feedbackViewModel)
        {
            _flow = flow;
            _feedbackViewModel = feedbackViewModel;
            // ObservesCanExecute re-evaluates whether Finish may run each time IsRatingEntered
            // raises a property change.
            FinishCommand = new DelegateCommand(Finish)
                .ObservesCanExecute(() => IsRatingEntered);
        }

        public int Rating
        {
            get { return _rating; }
            set
            {
                SetProperty(ref _rating, value);
                _flow.Update(f => f.Rating = Rating);
                // A rating of 0 or below disables Finish. For example, setting 3 enables it, and
                // resetting to 0 disables it again.
                IsRatingEntered = value > 0;
            }
        }

        public string Comments
        {
            get { return _comments; }
            set
            {
                SetProperty(ref _comments, value);
                _flow.Update(f => f.Comments = Comments);
            }
        }

        public bool IsRatingEntered
        {
            get { return _isRatingEntered; }
            set { SetProperty(ref _isRatingEntered, value); }
        }

        public ICommand FinishCommand { get; }

        public override void OnShowView(object previousViewModel)
        {
            // The reset goes through the setters, so the flow also receives a rating of 0 and
            // empty comments.
            Rating = 0;
            Comments = string.Empty;
            base.OnShowView(previousViewModel);
        }

        private void Finish()
        {
            _flow.Update(f => f.WasCompleted = true);
            _feedbackViewModel.NavigateToDonePage();
        }
    }
}

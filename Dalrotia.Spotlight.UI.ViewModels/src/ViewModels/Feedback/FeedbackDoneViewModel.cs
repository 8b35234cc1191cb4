/*
 * View model of the final feedback page. Its only command, OK, ends the shared feedback flow.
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
    public class FeedbackDoneViewModel : ViewModel
    {
        public FeedbackDoneViewModel(IFeedbackFlow flow)
        {
            // End is bound as a method group on the injected flow, so OK acts on the same flow
            // instance the other feedback pages update.
            OkCommand = new DelegateCommand(flow.End);
        }

        public ICommand OkCommand { get; }
    }
}

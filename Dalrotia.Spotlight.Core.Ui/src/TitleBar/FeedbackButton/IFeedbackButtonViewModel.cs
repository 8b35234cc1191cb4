/*
 * Contract for the title bar feedback button: the command it runs and whether it is visible.
 */
namespace Dalrotia.Spotlight.Core.Ui.TitleBar.FeedbackButton
{
    using System.Windows.Input;

    public interface IFeedbackButtonViewModel
    {
        ICommand Command { get; }

        bool IsVisible { get; }
    }
}

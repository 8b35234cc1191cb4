namespace Dalrotia.Spotlight.Core.Ui.TitleBar.BackButton
{
    using System.Windows.Input;

    public interface IBackButtonViewModel
    {
        ICommand Command { get; }

        bool IsVisible { get; }
    }
}

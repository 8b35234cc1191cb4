namespace Dalrotia.Spotlight.Core.Ui.TitleBar.CloseButton
{
    using System.Windows.Input;

    public interface ICloseButtonViewModel
    {
        ICommand Command { get; }

        bool IsVisible { get; }
    }
}

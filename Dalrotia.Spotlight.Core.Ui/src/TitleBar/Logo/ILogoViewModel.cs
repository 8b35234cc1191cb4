namespace Dalrotia.Spotlight.Core.Ui.TitleBar.Logo
{
    using System.Windows.Input;

    public interface ILogoViewModel
    {
        ICommand Command { get; }

        bool IsVisible { get; }
    }
}

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.SettingsButton
{
    using System.Windows.Input;

    public interface ISettingsButtonViewModel
    {
        ICommand Command { get; }

        bool IsVisible { get; }
    }
}

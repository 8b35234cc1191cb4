namespace Dalrotia.Spotlight.Core.Ui.TitleBar.MinimizeButton
{
    public interface IMinimizeButtonViewModel
    {
        bool IsVisible { get; }
    }
}

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.RestoreMaximizeButton
{
    public interface IRestoreMaximizeButtonViewModel
    {
        bool IsVisible { get; }
    }
}

namespace Dalrotia.Spotlight.Core.Ui.Windows.MainWindow
{
    /// <summary>
    /// The main window: Close goes through the close strategy on top of the stack.
    /// </summary>
    public interface IMainWindowModel : IWindowModel, IWindowCloseLogic
    {
    }
}

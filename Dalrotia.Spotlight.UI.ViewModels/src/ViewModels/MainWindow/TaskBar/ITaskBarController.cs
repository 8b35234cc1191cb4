namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TaskBar
{
    /// <summary>
    /// Keeps the main window's task bar button (progress, overlay) in step with the product.
    /// </summary>
    public interface ITaskBarController
    {
        void RegisterMessageHandlers();
    }
}

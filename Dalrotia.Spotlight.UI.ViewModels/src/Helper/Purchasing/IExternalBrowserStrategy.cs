namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    /// <summary>
    /// Runs a purchase flow in the user's default browser.
    /// </summary>
    public interface IExternalBrowserStrategy : IFlowRunnerStrategy
    {
    }
}

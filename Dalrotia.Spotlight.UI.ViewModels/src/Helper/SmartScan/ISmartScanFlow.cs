namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    /// <summary>
    /// Wraps the smart scan flow from the end-user's point of view.
    /// </summary>
    public interface ISmartScanFlow
    {
        void Start();
    }
}

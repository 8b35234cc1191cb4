namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Helper
{
    /// <summary>
    /// Records that the after-install page was shown.
    /// </summary>
    public interface IAfterInstallPageIsShownIndicator
    {
        void Set();
    }
}

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels
{
    using Dalrotia.Spotlight.UI.Common.ViewModels;

    /// <summary>
    /// Data context of the Test page (049 Pages/Test); the page shows nothing of its own.
    /// </summary>
    public class TestViewModel : ViewModel
    {
    }
}

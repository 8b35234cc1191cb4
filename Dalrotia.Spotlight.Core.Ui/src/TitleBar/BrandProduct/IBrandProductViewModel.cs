namespace Dalrotia.Spotlight.Core.Ui.TitleBar.BrandProduct
{
    /// <summary>
    /// Product title and new-release notice of the title bar; at most one of them is visible.
    /// </summary>
    public interface IBrandProductViewModel
    {
        bool IsPro { get; }

        string ProductTitle { get; }

        bool IsProductTitleVisible { get; }

        bool IsNewReleaseVisible { get; }
    }
}

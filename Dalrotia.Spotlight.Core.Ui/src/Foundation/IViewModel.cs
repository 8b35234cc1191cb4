namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    /// <summary>
    /// Marks a class as a view model: a page, dialog or part of one that a view is resolved for.
    /// </summary>
    public interface IViewModel
    {
    }
}

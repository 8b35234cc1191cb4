/*
 * Factory contract with two CreateExclusionItem overloads, one taking no arguments and one taking
 * a path.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IExclusionItemFactory
    {
        IExclusionItem CreateExclusionItem();

        IExclusionItem CreateExclusionItem(string path);
    }
}

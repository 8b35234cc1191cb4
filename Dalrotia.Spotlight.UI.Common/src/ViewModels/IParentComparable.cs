/*
 * Tells whether this object and another object share the same parent.
 */
namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    public interface IParentComparable
    {
        bool HasSameParentWith(object obj);
    }
}

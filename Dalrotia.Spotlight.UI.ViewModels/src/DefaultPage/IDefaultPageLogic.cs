/*
 * Contract that returns the default page type as a Maybe, which may be empty.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.ViewModels.DefaultPage
{
    public interface IDefaultPageLogic
    {
        Maybe<DefaultPageType> GetDefaultPageType();
    }
}

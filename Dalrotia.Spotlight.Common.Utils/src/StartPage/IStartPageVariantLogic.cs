/*
 * Alternative contract that picks a start page type from user settings, possibly none.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage
{
    public interface IStartPageVariantLogic
    {
        Maybe<StartPageType> GetStartPageType(ISettings userSettings);
    }
}

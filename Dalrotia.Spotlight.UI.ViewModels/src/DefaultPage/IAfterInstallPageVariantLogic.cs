/*
 * Contract for choosing the after-install page variant. The result is a Maybe<DefaultPageType>
 * that may hold no variant at all.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.DefaultPage
{
    public interface IAfterInstallPageVariantLogic
    {
        Maybe<DefaultPageType> GetPageVariant();
    }
}

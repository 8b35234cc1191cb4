/*
 * Lists banner content kinds, with a single value, and a factory that may produce a banner view
 * model for a builtin content view model.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public enum BannerContent
    {
        BlockEvenMoreThreats
    }
    
    public interface IBannerFactory
    {
        Maybe<IBannerViewModel> Create(BannerContent bannerContent, IBuiltinContentViewModel contentViewModel);
    }
}

/*
 * Creates translation providers for the container, using the shared base implementation with no
 * overrides.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using DryIocAttributes;


namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(ITranslationProviderFactory))]
    public class TranslationProviderFactory : ITranslationProviderFactory
    {
        public ITranslationProvider Create()
        {
            // Returns a new instance on every call, so nothing is cached or shared between
            // callers.
            return new BaseTranslationProvider();
        }
    }
}

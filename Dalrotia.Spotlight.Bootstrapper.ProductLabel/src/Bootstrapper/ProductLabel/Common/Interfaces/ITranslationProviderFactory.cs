/*
 * Contract for an object that creates ITranslationProvider instances.
 */
namespace Dalrotia.Spotlight.Bootstrapper.ProductLabel.Common.Interfaces
{
    public interface ITranslationProviderFactory
    {
        ITranslationProvider Create();
    }
}

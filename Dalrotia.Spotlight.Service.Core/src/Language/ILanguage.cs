/*
 * Declares retrieval of the product's culture as a CultureInfo.
 */
using System.Globalization;

namespace Dalrotia.Spotlight.Service.Core.Language
{
    public interface ILanguage
    {
        CultureInfo GetProductCulture();
    }
}

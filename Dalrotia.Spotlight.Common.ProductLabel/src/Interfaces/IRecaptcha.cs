/*
 * Returns WPF Rect areas for privacy and terms, chosen by language.
 */
using System.Windows;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IRecaptcha
    {
        Rect GetPrivacyRect(string language);
        Rect GetTermsRect(string language);
    }
}

/*
 * Looks up per-language rectangles for the privacy and terms areas in lookups inherited from
 * BaseRecaptcha.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using DryIocAttributes;
using System.Windows;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IRecaptcha))]
    public class Recaptcha : BaseRecaptcha, IRecaptcha
    {
        public Rect GetPrivacyRect(string language)
        {
            // Indexes by the language string exactly as passed, with no fallback language tried
            // here.
            return PrivacyRects[language];
        }

        public Rect GetTermsRect(string language)
        {
            return TermsRects[language];
        }
    }
}

/*
 * Holds two tables of rectangles, keyed by culture names such as en-us, for subclasses to read.
 * Most rectangles are computed from a per-culture text width on one shared row, while de-de and
 * ru-ru are given as explicit corner points.
 */
using System.Collections.Generic;
using System.Windows;

namespace Dalrotia.Spotlight.Common.ProductLabel.Base
{
    public class BaseRecaptcha
    {
        protected Dictionary<string, Rect> PrivacyRects { get; } = new Dictionary<string, Rect>
        {
            {"en-us", CreatePrivacyRect(33)},
            {"de-de", new Rect(new Point(-180, -95), new Point(-92, -86))},
            {"es-es", CreatePrivacyRect(46)},
            {"fr-fr", CreatePrivacyRect(65)},
            {"it-it", CreatePrivacyRect(33)},
            {"pt-br", CreatePrivacyRect(52)},
            {"ru-ru", new Rect(new Point(-180, -95), new Point(-87, -86))},
            {"zh-tw", CreatePrivacyRect(30)},
            {"ja-jp", CreatePrivacyRect(58)},
            {"tr-tr", CreatePrivacyRect(28)},
            {"nl-nl", CreatePrivacyRect(33)},
            {"zh-cn", CreatePrivacyRect(29)}
        };

        protected Dictionary<string, Rect> TermsRects { get; } = new Dictionary<string, Rect>
        {
            {"en-us", CreateTermsRect(33, 29)},
            {"de-de", new Rect(new Point(-180, -83), new Point(-89, -73))},
            {"es-es", CreateTermsRect(46, 55)},
            {"fr-fr", CreateTermsRect(65, 48)},
            {"it-it", CreateTermsRect(33, 35)},
            {"pt-br", CreateTermsRect(52, 35)},
            {"ru-ru", new Rect(new Point(-180, -95), new Point(-44, -73))},
            {"zh-tw", CreateTermsRect(30, 19)},
            {"ja-jp", CreateTermsRect(58, 39)},
            {"tr-tr", CreateTermsRect(28, 29)},
            {"nl-nl", CreateTermsRect(33, 59)},
            {"zh-cn", CreateTermsRect(29, 40)}
        };

        /// <summary>
        /// The rectangle spans x from -174 to -174 plus the width, and y from -86 to -73. For
        /// en-us, width 33 gives x from -174 to -141 with height 13.
        /// </summary>
        private static Rect CreatePrivacyRect(double privacyTextLength) => new Rect(new Point(-174, -86),
            new Point(-174 + privacyTextLength, -73));

        /// <summary>
        /// The rectangle starts 7 units right of where the privacy rectangle ends, on the same row.
        /// For en-us, widths 33 and 29 give x from -134 to -105.
        /// </summary>
        private static Rect CreateTermsRect(double privacyTextLength, double termsTextLength) =>
            new Rect(new Point(-174 + privacyTextLength + 7, -86),
                new Point(-174 + privacyTextLength + 7 + termsTextLength, -73));
    }
}

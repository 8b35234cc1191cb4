/*
 * Gives subclasses translation methods that pass keys through; TranslatePlural turns "Files" and 3
 * into "Files(3)".
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters
{
    public abstract class TranslationStub
    {
        protected string Translate(string key)
        {
            return key;
        }

        protected string TranslatePlural(string key, long count)
        {
            return String.Format("{0}({1})",key,count);
        }
    }
}

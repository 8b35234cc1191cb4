/*
 * Looks up localized strings through a ResourceManager and reports a fixed list of supported
 * cultures. The parameterless constructor binds to the bootstrapper's resource set in an assembly
 * that is already loaded; the other constructor takes both the base name and the assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Dalrotia.Spotlight.Bootstrapper.ProductLabel.Common.Interfaces;

namespace Dalrotia.Spotlight.Common.ProductLabel.Base
{
    public class BaseTranslationProvider : ITranslationProvider
    {
        #region Constants
        private const string BaseLocalizationAssemblyName = "Dalrotia.Spotlight.Bootstrapper";
        private const string BaseLocalizationBaseName = "Dalrotia.Spotlight.Bootstrapper.Properties.Resources";
        private readonly System.Resources.ResourceManager _resourceManager;
        #endregion

        #region Constructors
        public BaseTranslationProvider(string baseName, Assembly assembly)
        {
            // A null assembly falls back to the assembly that holds this class.
            _resourceManager = new ResourceManager(baseName, assembly ?? Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// The assembly is searched by simple name only among those already loaded; if none
        /// matches, the null goes to the fallback above.
        /// </summary>
        public BaseTranslationProvider()
            : this(
                BaseLocalizationBaseName,
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == BaseLocalizationAssemblyName))
        {
        }
        #endregion

        #region ITranslationProvider
        public IEnumerable<CultureInfo> Languages { get { return GetAvailableLanguages(); } }

        public virtual string Translate(string key, CultureInfo cultureInfo)
        {
            // ResourceManager falls back through parent cultures to the neutral resources and
            // returns null when no level has the key.
            return _resourceManager.GetString(key, cultureInfo);
        }
        #endregion

        #region Virtuals
        /// <summary>
        /// Builds a new array on every Languages read; subclasses override this to change the list.
        /// </summary>
        protected virtual CultureInfo[] GetAvailableLanguages()
        {
            return new[]
            {
                new CultureInfo("de-DE"),
                new CultureInfo("en-US"),
                new CultureInfo("es-ES"),
                new CultureInfo("fr-FR"),
                new CultureInfo("it-IT"),
                new CultureInfo("ja-JP"),
                new CultureInfo("nl-NL"),
                new CultureInfo("pt-BR"),
                new CultureInfo("ru-RU"),
                new CultureInfo("tr-TR"),
                new CultureInfo("zh-CN"),
                new CultureInfo("zh-TW"),
            };
        }
        #endregion
    }
}

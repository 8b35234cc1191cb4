/*
 * Looks up localized strings by key through a ResourceManager and reports which cultures the UI
 * offers. The parameterless constructor searches the assemblies already loaded into the current
 * AppDomain for one with the fixed name. If none is loaded, the null it gets makes the other
 * constructor fall back to the executing assembly. Languages fills its list from
 * GetAvailableLanguages on first read and returns that same list afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;

namespace Dalrotia.Spotlight.Common.ProductLabel.Base
{
    public class BaseTranslationProvider : ITranslationProvider
    {
        private const string BaseLocalizationAssemblyName = "UI.Resources";
        private const string BaseLocalizationBaseName = "Dalrotia.Spotlight.UI.Resources.Text.Localization";
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// Null until Languages is first read.
        /// </summary>
        private List<CultureInfo> _languages;

        public BaseTranslationProvider(string baseName, Assembly assembly)
        {
            _resourceManager = new ResourceManager(baseName, assembly ?? Assembly.GetExecutingAssembly());
        }

        public BaseTranslationProvider()
            : this(BaseLocalizationBaseName,
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == BaseLocalizationAssemblyName))
        {
        }

        public IEnumerable<CultureInfo> Languages
        {
            get
            {
                if (_languages == null)
                {
                    _languages = GetAvailableLanguages();
                }

                return _languages;
            }
        }

        public virtual string Translate(string key)
        {
            if (key == null)
            {
                return null;
            }

            // GetString looks up the current UI culture, falling back through parent cultures, and
            // returns null for an unknown key.
            return _resourceManager.GetString(key);
        }

        public virtual bool KeyExists(string key)
        {
            // A key counts as present only when the lookup yields a non-null string.
            return key != null && _resourceManager.GetString(key) != null;
        }

        protected virtual List<CultureInfo> GetAvailableLanguages()
        {
            return new List<CultureInfo>
            {
                new CultureInfo("de-DE"),
                new CultureInfo("en-US"),
                new CultureInfo("es-ES"),
                new CultureInfo("fr-FR"),
                new CultureInfo("it-IT"),
                new CultureInfo("pt-BR"),
                new CultureInfo("ru-RU"),
                new CultureInfo("zh-TW"),
                new CultureInfo("ja-JP"),
                new CultureInfo("tr-TR"),
                new CultureInfo("nl-NL"),
                new CultureInfo("zh-CN")
            };
        }
    }
}

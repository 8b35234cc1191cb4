/*
 * Builds localized threat texts for one detected malware name by turning the name into a
 * resource-key prefix and looking up keys of the form "Threat_" + prefix + suffix. The prefix is
 * computed once in the constructor, and the three public properties each call Translate with their
 * own suffix, falling back to a "Threat_Default" key when the specific one is missing.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    public class DetectionItemLocalizer : IDetectionItemLocalizer
    {
        private const string ResourceKeyPrefix = "Threat_";
        private readonly ITranslationManager _translationManager;
        private readonly string _malwareName;
        private readonly string _threatNamePrefix;

        public DetectionItemLocalizer(string malwareName, ITranslationManager translationManager)
        {
            _malwareName = malwareName;
            // Must run after _malwareName is assigned, because GetPrefix reads it; it does not use
            // _translationManager, so the later assignment of that field is not a problem.
            _threatNamePrefix = GetPrefix();
            _translationManager = translationManager;
        }

        public string MalwareType => Translate("_Type");

        public string MalwareInfo => Translate("_Info");

        public string NotificationHeader => Translate("_Header");

        /// <summary>
        /// Returns the part before the first '/', e.g. "Trojan/Agent" gives "Trojan"; a blank name
        /// gives an empty prefix, and the EICAR signature name is mapped to "EICAR".
        /// </summary>
        private string GetPrefix()
        {
            if (string.IsNullOrWhiteSpace(_malwareName))
            {
                return string.Empty;
            }

            return _malwareName == "Eicar-Test-Signature"
                ? "EICAR"
                : _malwareName.Split('/').FirstOrDefault();
        }

        /// <summary>
        /// Example: prefix "Trojan" with suffix "_Type" looks up "Threat_Trojan_Type"; if the
        /// translation manager lacks that key, "Threat_Default_Type" is translated instead.
        /// </summary>
        private string Translate(string suffix)
        {
            var resourceKey = ResourceKeyPrefix + _threatNamePrefix + suffix;
            return _translationManager.ContainsKey(resourceKey)
                ? _translationManager.Translate(resourceKey)
                : _translationManager.Translate(ResourceKeyPrefix + "Default" + suffix);
        }
    }
}

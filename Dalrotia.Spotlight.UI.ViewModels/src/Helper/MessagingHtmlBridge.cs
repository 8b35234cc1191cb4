/*
 * Acts as a COM-visible object that embedded HTML pages call into. Script commands arrive through
 * Execute and are re-raised as the Executed event, with their parameters parsed as JSON.
 * Translation requests are answered with a JSON document of key and value pairs, and a pingback
 * call raises PingbackExecuted. Malformed JSON from the page is logged and replaced with an empty
 * object or an empty key list instead of throwing. Checking whether script runs in a document is
 * handed to the injected availability checker, which receives this bridge itself.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Functional;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// ComVisible lets COM, and through it page script, reach the public members of this class.
    /// </summary>
    [ComVisible(true)]
    public class MessagingHtmlBridge : HtmlBridge, IMessagingHtmlBridge, IJavaScriptPingbackReceiver
    {
        private readonly IJavaScriptAvailabilityChecker _javaScriptAvailabilityChecker;
        private readonly ITranslator _translator;
        /// <summary>
        /// Holds the same text as the name of the ExecuteJavascriptPingback method below.
        /// </summary>
        public string PingbackFunctionName { get; } = "ExecuteJavascriptPingback";

        public MessagingHtmlBridge(IAcpClient acpClient, IJavaScriptAvailabilityChecker javaScriptAvailabilityChecker, 
            IDefaultBrowserLauncher defaultBrowserLauncher, ITranslator translator, 
            IInvokeMethodHelper invokeMethodHelper, ISmartScanResultsPayloadProvider payloadProvider, IReadOnlyProductFeatureSet featureSet, ISpotlightVersion spotlightVersion)
            : base(acpClient, defaultBrowserLauncher, invokeMethodHelper, payloadProvider, featureSet, spotlightVersion)
        {
            _javaScriptAvailabilityChecker = javaScriptAvailabilityChecker;
            _translator = translator;
        }

        public event EventHandler<ExecutedHtmlEventArgs> Executed;
        public event EventHandler PingbackExecuted;

        public void Execute(string command, string parameters)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                Logger.Warning("Unable to execute empty command. Passed parameters: {Parameters}", parameters);
                return;
            }

            // Parameters that are not a JSON object, such as "[1,2]" or "abc", still raise
            // Executed, carrying an empty JObject.
            JObject obj = ParseSafe(parameters);
            Executed?.Invoke(this, new ExecutedHtmlEventArgs { Command = command, Parameters = obj });
        }

        public string GetTranslations(string translationKeys)
        {
            // Expects a JSON string array such as ["A","B"]; if the text fails to deserialize, the
            // list of keys is empty.
            var keys = DeserializeSafe<string[]>(translationKeys).ValueOr(Array.Empty<string>());

            var translations = new {
                translations = keys.Select(key => { 
                    string translatedValue = _translator.Translate(key);
                    return new { key, translatedValue };
                })
            };

            // For ["A"] the result is {"translations":[{"key":"A","translatedValue":...}]}; Select
            // is lazy, so Translate runs while the object is serialized.
            return JsonConvert.SerializeObject(JObject.FromObject(translations));
        }

        private Maybe<T> DeserializeSafe<T>(string value)
        {
            try
            {
                // The result converts implicitly to Maybe<T>; only JsonException is caught, so any
                // other exception reaches the caller.
                return JsonConvert.DeserializeObject<T>(value);
            }
            catch (JsonException ex)
            {
                Logger.Warning(ex, "Failed to deserialize {Value} into {Type}", value, typeof(T));
                return Maybe<T>.None;
            }
        }

        private JObject ParseSafe(string json)
        {
            try
            {
                return JObject.Parse(json);
            }
            catch (JsonException ex)
            {
                Logger.Warning(ex, "Failed to parse JSON: \"{Json}\"", json);

                return new JObject();
            }
        }

        public void ExecuteJavascriptPingback()
        {
            PingbackExecuted?.Invoke(this, EventArgs.Empty);
        }

        public Task<bool> IsJavascriptAvailableAsync(HtmlDocument document)
        {
            return _javaScriptAvailabilityChecker.CheckAsync(this, document);
        }
    }
}

/*
 * Exposes password manager operations to JavaScript in an embedded page, on top of the shared
 * HtmlBridge. Script calls arrive as public methods that take a callback object. Every reply goes
 * back through HandleJavascriptCallback with an error-first argument pair, where a null error
 * means success. Storage calls send parsed JSON to the storage client and answer before returning,
 * while Authenticate posts through the ACP client and answers when the response arrives. The page
 * can register one callback per change event, and the constructor's language, color scheme and
 * profile subscriptions push into it until disposal.
 */
namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Acp;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.ProductLabel.Base;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Features;
    using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
    using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
    using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.WinApi;
    using Dalrotia.Spotlight.UI.Resources.ColorScheme;
    using Dalrotia.Spotlight.UI.ViewModels.Helper;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
    using DryIocAttributes;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// ComVisible exposes the public members to COM callers. TransientReuse gives every resolution
    /// its own instance, so each bridge holds its own subscriptions and registered callbacks.
    /// </summary>
    [ComVisible(true)]
    [ExportEx(typeof(IPasswordManagerHtmlBridge), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    public class PasswordManagerHtmlBridge : HtmlBridge, IPasswordManagerHtmlBridge
    {
        /// <summary>
        /// These names are keys in _spotlightEvents and the event name passed to the callback
        /// helper. ColorSchemeChanged is also the selector event name subscribed to in the
        /// constructor.
        /// </summary>
        private const string LanguageChanged = nameof(LanguageChanged);
        private const string ColorSchemeChanged = nameof(ColorSchemeChanged);
        private const string UserChanged = nameof(UserChanged);
        private readonly IPasswordManagerStorageClient _storageClient;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IUserRegistrationFlow _registrationFlow;
        private readonly IClipboard _clipboard;
        private readonly IDisposable _disposable;
        /// <summary>
        /// Maps an event name to the script callback the page registered for it.
        /// </summary>
        private readonly Dictionary<string, object> _spotlightEvents = new Dictionary<string, object>();

        public PasswordManagerHtmlBridge(
            IAcpClient acpClient,
            IDefaultBrowserLauncher defaultBrowserLauncher,
            IPasswordManagerStorageClient storageClient,
            ITranslator translator,
            IColorSchemeSelector colorSchemeSelector,
            IProfileServiceClient profileService,
            IUpsellFlow upsellFlow,
            IUserRegistrationFlow registrationFlow,
            IClipboard clipboard,
            IInvokeMethodHelper invokeMethodHelper,
            ISmartScanResultsPayloadProvider payloadProvider,
            IReadOnlyProductFeatureSet featureSet,
            ISpotlightVersion spotlightVersion) : base(
                acpClient,
                defaultBrowserLauncher,
                invokeMethodHelper,
                payloadProvider,
                featureSet,
                spotlightVersion)
        {
            _storageClient = storageClient;
            _upsellFlow = upsellFlow;
            _registrationFlow = registrationFlow;
            _clipboard = clipboard;

            // Turns each change source into an observable whose handler forwards a payload. The
            // language tag is lower-cased (for example "en-US" becomes "en-us"), the color scheme
            // is sent as its ToString text, and a profile change sends null. All three
            // subscriptions share one CompositeDisposable that Dispose releases.
            _disposable = new CompositeDisposable(new []
            {
                translator.LanguageChangeFeed.Subscribe(_ => HandleChangeEvent(LanguageChanged, translator.CurrentLanguage.IetfLanguageTag.ToLower())),
                Observable.FromEventPattern<ColorScheme>(colorSchemeSelector, ColorSchemeChanged)
                    .Subscribe(args => HandleChangeEvent(ColorSchemeChanged, args.EventArgs.ToString())),
                Observable.FromEventPattern(profileService, nameof(IProfileServiceClient.ProfileChanged))
                    .Subscribe(_ => HandleChangeEvent(UserChanged, null)),
            });
        }

        public void Authenticate(string clientId, object callback)
        {
            // Doubled braces emit literal braces, so clientId "abc" yields
            // {"grant_type":"client_token","client_id": "abc"}.
            var data = $"{{\"grant_type\":\"client_token\",\"client_id\": \"{clientId}\"}}";

            // The context is read on the calling thread before Post and handed to
            // HandleAcpResponse along with the response, so the later reply can use it.
            var capturedContext = SynchronizationContext.Current;
            AcpClient.Post(new Request("backend", "/v2/oauth", data),
                response => HandleAcpResponse(nameof(Authenticate), response, callback, capturedContext));
        }

        public void CopyToClipboard(string copyText)
        {
            _clipboard.SetText(copyText);
        }

        public void ShowRegisterPage()
        {
            _registrationFlow.RegisterUserAsync();
        }

        public void ShowPlans()
        {
            _upsellFlow.RunAsync(Common.Url.UrlSource.PwAssistant);
        }

        public void OnLanguageChanged(object callback)
        {
            // The registered callback receives a null error and the lower-cased language tag.
            AddChangeEvent(LanguageChanged, callback);
        }

        public void OnColorSchemeChanged(object callback)
        {
            // The registered callback receives a null error and the color scheme name.
            AddChangeEvent(ColorSchemeChanged, callback);
        }

        public void OnUserChanged(object callback)
        {
            // The registered callback receives a null error and null data; it only signals that
            // the profile changed.
            AddChangeEvent(UserChanged, callback);
        }

        public void StorageGet(string jsonStr, object callback)
        {
            try
            {
                // jsonStr must be a JSON array of keys, for example ["a","b"]; invalid JSON throws
                // here and is handled by the catch below.
                var keys = JArray.Parse(jsonStr).ToObject<string[]>();
                var result = _storageClient.Get(new PwmStorageGetArgs { Keys = keys });
                if (result.Response == EResponse.Success)
                {
                    // On success, the stored object goes back as its JSON text in the data slot.
                    TryInvokeCallback(callback, result.Object.ToString());
                }
                else
                {
                    // A non-success response gives no data and a fixed error message.
                    TryInvokeCallback(callback, null, "Error while retrieving data");
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including parse errors, reach the page as the exception message
                // before they are logged.
                TryInvokeCallback(callback, null, ex.Message);
                Logger.Fatal(ex, "Failed to get from Pwm storage");
            }
        }

        public void StorageSet(string jsonStr, object callback)
        {
            try
            {
                // jsonStr must be a JSON object; the whole parsed object is sent in one Set call.
                var result = _storageClient.Set(new PwmStorageSetArgs { Object = JObject.Parse(jsonStr) });
                // The reply carries no data, and a null error signals success.
                TryInvokeCallback(callback, null, result.Response == EResponse.Success ? null : "Error while saving data");
            }
            catch (Exception ex)
            {
                TryInvokeCallback(callback, null, ex.Message);
                Logger.Fatal(ex, "Failed to get from Pwm storage");
            }
        }

        public void StorageRemove(string jsonStr, object callback)
        {
            try
            {
                // Same key-array format as StorageGet.
                var keys = JArray.Parse(jsonStr).ToObject<string[]>();
                var result = _storageClient.Remove(new PwmStorageRemoveArgs { Keys = keys });
                TryInvokeCallback(callback, null, result.Response == EResponse.Success ? null : "Error while removing data");
            }
            catch (Exception ex)
            {
                TryInvokeCallback(callback, null, ex.Message);
                Logger.Fatal(ex, "Failed to get from Pwm storage");
            }
        }

        public void StorageClear(object callback)
        {
            try
            {
                var result = _storageClient.Clear(new PwmStorageArgs());
                TryInvokeCallback(callback, null, result.Response == EResponse.Success ? null : "Error while clearing storage");
            }
            catch (Exception ex)
            {
                TryInvokeCallback(callback, null, ex.Message);
                Logger.Fatal(ex, "Failed to get from Pwm storage");
            }
        }

        public void StorageKeys(object callback)
        {
            try
            {
                var result = _storageClient.GetKeys(new PwmStorageArgs());
                if (result.Response == EResponse.Success)
                {
                    // On success, the keys go back as their ToString text.
                    TryInvokeCallback(callback, result.Keys.ToString());
                }
                else
                {
                    TryInvokeCallback(callback, null, "Error while getting keys storage");
                }
            }
            catch (Exception ex)
            {
                TryInvokeCallback(callback, null, ex.Message);
                Logger.Fatal(ex, "Failed to get from Pwm storage");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Ends the three change subscriptions, so this bridge's handlers stop firing.
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        private void AddChangeEvent(string eventName, object callback)
        {
            // Indexer assignment adds or overwrites, so a second registration for the same event
            // replaces the first.
            _spotlightEvents[eventName] = callback;
        }

        private void HandleChangeEvent(string eventName, string data)
        {
            // Events raised before the page registers a callback are dropped, not queued.
            if (_spotlightEvents.TryGetValue(eventName, out var funcObject))
            {
                // Uses the same error-first order as the replies: a null error, then the payload.
                HandleJavascriptCallback(eventName, funcObject, null, new object[] { null, data });
            }
        }

        /// <summary>
        /// CallerMemberName fills methodName with the calling public method, such as "StorageGet",
        /// so callers never pass it. The array puts errorData first and successData second.
        /// </summary>
        private void TryInvokeCallback(object callback, string successData, string errorData = null, [CallerMemberName] string methodName = null)
            => HandleJavascriptCallback(methodName, callback, null, new object[] { errorData, successData });
    }
}

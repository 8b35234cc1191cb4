/*
 * Entry point that a COM client calls with an API name and a JSON argument string, getting back a
 * JSON string. Each call is wrapped with the display context and message id last set, handed to
 * the first handler that accepts it, and the handler's ApiOutput is flattened into a reply. Sync
 * calls return that reply directly. Async calls run it on the thread pool and deliver it through a
 * NativeBridgeCallback delegate or through the callback invoker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Product;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Oxygen.Ncp.Bridge
{
    /// <summary>
    /// AutoDual exposes the public methods to COM through a dual interface, so their signatures are
    /// the contract the calling side binds to.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class NativeBridge : INativeBridge
    {
        private readonly IOxygenConfiguration _config;
        private readonly IEnumerable<IApiHandler> _apiHandlers;
        /// <summary>
        /// Needed only for async callbacks that are not a NativeBridgeCallback, and must be set
        /// before such a call completes.
        /// </summary>
        private CallbackInvoker _callbackInvoker;
        /// <summary>
        /// Display context and message id are read into each ApiInput when a call starts, so a
        /// later Set call does not change a call already under way.
        /// </summary>
        private DisplayContext _displayContext;
        private string _messageId;

        public NativeBridge(IOxygenConfiguration config, IEnumerable<IApiHandler> apiHandlers)
        {
            _config = config;
            _apiHandlers = apiHandlers;
        }

        public string ProcessSync(string api, string inputArgs)
        {
            // Skips the trace for logToLocal, so forwarded log lines do not each add a debug line.
            // Empty API names are not traced either.
            if (!string.IsNullOrEmpty(api) && api != LogToLocalInput.ApiName)
                _config.Logger.Debug("ProcessSync called for api : {Api}", api);
            var input = new ApiInput(api, inputArgs, _displayContext, _messageId);
            return TranslateApiOutput(TranslateApi(input));
        }

        public void ProcessAsync(string api, string inputArgs, object callback)
        {
            if (!string.IsNullOrEmpty(api) && api != LogToLocalInput.ApiName)
                _config.Logger.Debug("ProcessAsync called for api : {Api}", api);
            var input = new ApiInput(api, inputArgs, _displayContext, _messageId);
            // The work runs on a thread pool thread and the caller returns at once. The
            // continuation runs whatever the outcome and covers every final task state, so each
            // call delivers one reply.
            Task.Run(() => TranslateApiOutput(TranslateApi(input)))
                .ContinueWith(previousTask =>
                {
                    // A managed NativeBridgeCallback delegate is called directly, and any other
                    // object goes through _callbackInvoker.
                    if (callback is NativeBridgeCallback bridgeCallback)
                    {
                        if (previousTask.Status == TaskStatus.RanToCompletion)
                        {
                            _config.Logger.Verbose("Async task({Api}) executed successfully with result : {Result}",
                                api, previousTask.Result);
                            bridgeCallback(previousTask.Result);
                        }
                        else if (previousTask.Status == TaskStatus.Canceled)
                        {
                            // Canceled and faulted replies are serialized straight from ApiOutput,
                            // so they carry only a status, use its attribute names, and include
                            // null error, response and additionalValues fields, unlike replies
                            // built by TranslateApiOutput.
                            bridgeCallback(JsonConvert.SerializeObject(
                                new ApiOutput {Status = Status.TaskCanceled}));
                        }
                        else if (previousTask.Status == TaskStatus.Faulted)
                        {
                            bridgeCallback(JsonConvert.SerializeObject(
                                new ApiOutput {Status = Status.TaskFaulted}));
                        }
                    }
                    else
                    {
                        if (previousTask.Status == TaskStatus.RanToCompletion)
                        {
                            _config.Logger.Verbose("Async task({Api}) executed successfully with result : {Result}",
                                api, previousTask.Result);
                            _callbackInvoker.Invoke(callback, previousTask.Result);
                        }
                        else if (previousTask.Status == TaskStatus.Canceled)
                        {
                            _callbackInvoker.Invoke(callback,
                                JsonConvert.SerializeObject(new ApiOutput {Status = Status.TaskCanceled}));
                        }
                        else if (previousTask.Status == TaskStatus.Faulted)
                        {
                            _callbackInvoker.Invoke(callback,
                                JsonConvert.SerializeObject(new ApiOutput {Status = Status.TaskFaulted}));
                        }
                    }
                });
        }

        public void SetCallbackInvoker(CallbackInvoker callbackInvoker)
        {
            _callbackInvoker = callbackInvoker;
        }

        public void SetDisplayContext(DisplayContext context)
        {
            _displayContext = context;
        }

        public void SetMessageId(string messageId)
        {
            _messageId = messageId;
        }

        /// <summary>
        /// Tries handlers in the order the enumerable yields them and returns the first match's
        /// result, so when two handlers accept the same command the earlier one wins.
        /// </summary>
        private ApiOutput TranslateApi(ApiInput input)
        {
            // A null or empty command gets ApiNull without consulting any handler.
            if (string.IsNullOrEmpty(input.Command))
                return new ApiOutput {Status = Status.ApiNull};
            try
            {
                foreach (var handler in _apiHandlers)
                {
                    if (handler.CanProcess(input))
                        return handler.Process(input);
                }
                // Reached when no handler accepted the command.
                return new ApiOutput {Status = Status.UnsupportedApi};
            }
            catch (Exception e)
            {
                // Exceptions from CanProcess or Process are logged and turned into an
                // UnhandledException status, so they never reach the caller as exceptions.
                _config.Logger.Error(e, "Translate API exception {Api}", input.Command);
                return new ApiOutput {Status = Status.UnhandledException};
            }
        }

        /// <summary>
        /// Builds the reply by hand: the status as a number, nativeErrorCode only when Error is
        /// non-empty, one property picked out of Response, and then every AdditionalValues
        /// property.
        /// </summary>
        private string TranslateApiOutput(ApiOutput apiOutput)
        {
            var output = new JObject();
            try
            {
                // Convert.ToInt32 writes the enum's numeric value, not its member name.
                output["status"] = Convert.ToInt32(apiOutput.Status);
                if (!string.IsNullOrEmpty(apiOutput.Error))
                    output["nativeErrorCode"] = apiOutput.Error;
                // Response must be JSON object text, and only the property named by ResponseKey is
                // copied. For example, Response {"authToken":"x","n":1} with key authToken gives
                // the output authToken "x". If the key is absent, nothing is added.
                if (!string.IsNullOrEmpty(apiOutput.Response) && !string.IsNullOrEmpty(apiOutput.ResponseKey))
                {
                    var response = JObject.Parse(apiOutput.Response);
                    if (response.ContainsKey(apiOutput.ResponseKey))
                        output[apiOutput.ResponseKey] = response[apiOutput.ResponseKey];
                }

                if (apiOutput.AdditionalValues != null)
                {
                    foreach (var jProperty in apiOutput.AdditionalValues.Properties())
                    {
                        // Additional values are written last, so an entry named status or
                        // nativeErrorCode replaces the value set above.
                        output[jProperty.Name] = jProperty.Value;
                        _config.Logger.Debug("TranslateApiOutput: Adding additional value {Name} = {Value}", jProperty.Name,jProperty.Value.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // A failure anywhere above, such as Response text that does not parse, resets
                // status to UnhandledException and reports the exception message. Properties added
                // before the failure stay in the reply.
                output["status"] = Convert.ToInt32(Status.UnhandledException);
                output["nativeErrorCode"] = e.Message;
            }
            return output.ToString();
        }
    }
}

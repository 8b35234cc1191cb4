/*
 * Handles the alert commands of the bridge API by turning each request into an AlertApiMessage
 * sent through the product callback. Process looks the command up case-insensitively in a
 * name-to-function map. The chosen function then looks the same name up in a second map to get the
 * AlertApiType. Commands with a JSON body are checked against their input type before the raw text
 * is forwarded, while dragMoveAlert and minimizeAlert send only the type. ProcessResponse turns
 * the callback's reply into the ApiOutput status.
 */
using Serilog;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;
using Dalrotia.Oxygen.Ncp.Commands;
using DryIocAttributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using static Dalrotia.Oxygen.Ncp.Commands.AlertApiMessage;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    [ExportEx(typeof(IApiHandler))]
    public class AlertApiHandler : IApiHandler
    {
        private readonly Common.IOxygenConfiguration _config;
        private readonly INcpProductCallback _callback;
        /// <summary>
        /// Both maps hold the same five keys and ignore case, so "DisplayAlert" finds the same
        /// handler and alert type as "displayAlert".
        /// </summary>
        private readonly Dictionary<string, Func<string, ApiOutput>> _handlerApiMap;
        private readonly Dictionary<string, AlertApiType> _handlerAlertMap;

        public AlertApiHandler(Common.IOxygenConfiguration config, INcpProductCallback callback)
        {
            _config = config;
            _callback = callback;
            _handlerApiMap = ConstructApiHandlerMap();
            _handlerAlertMap = ConstructAlertTypeHandlerMap();
        }

        public bool CanProcess(ApiInput input)
        {
            return _handlerApiMap.ContainsKey(input.Command);
        }

        /// <summary>
        /// Args are logged verbatim and nothing here rejects empty args; each handler decides that,
        /// and the senders catch their own exceptions, so Process needs no catch.
        /// </summary>
        public ApiOutput Process(ApiInput input)
        {
            _config.Logger.Information("alert api {Api} invoked with parameters {InputArgs}", input.Command,
                input.Args);

            return _handlerApiMap.TryGetValue(input.Command, out var apiFunc)
                ? apiFunc(input.Args)
                : new ApiOutput { Status = Status.UnsupportedApi };
        }

        private Dictionary<string, Func<string, ApiOutput>> ConstructApiHandlerMap()
        {
            return new Dictionary<string, Func<string, ApiOutput>>(StringComparer.OrdinalIgnoreCase)
            {
                {InitializeAlertInput.ApiName, InitializeAlert},
                {CloseAlertInput.ApiName, CloseAlert},
                {DisplayAlertInput.ApiName, DisplayAlert},
                {DragMoveAlertInput.ApiName, DragMoveAlert},
                {MinimizeAlertInput.ApiName, MinimizeAlert}
            };
        }

        private Dictionary<string, AlertApiType> ConstructAlertTypeHandlerMap()
        {
            return new Dictionary<string, AlertApiType>(StringComparer.OrdinalIgnoreCase)
            {
                {InitializeAlertInput.ApiName, AlertApiType.Initialize},
                {CloseAlertInput.ApiName, AlertApiType.Close},
                {DisplayAlertInput.ApiName, AlertApiType.Display},
                {DragMoveAlertInput.ApiName, AlertApiType.DragMove},
                {MinimizeAlertInput.ApiName, AlertApiType.Minimize}
            };
        }

        private ApiOutput InitializeAlert(string inputArgs)
        {
            return SendAlertCommand<InitializeAlertInput>(InitializeAlertInput.ApiName, inputArgs);
        }

        private ApiOutput CloseAlert(string inputArgs)
        {
            return SendAlertCommand<CloseAlertInput>(CloseAlertInput.ApiName, inputArgs);
        }

        private ApiOutput DisplayAlert(string inputArgs)
        {
            return SendAlertCommand<DisplayAlertInput>(DisplayAlertInput.ApiName, inputArgs);
        }

        /// <summary>
        /// Ignores inputArgs; the message carries only the alert type, and minimizeAlert below
        /// works the same way.
        /// </summary>
        private ApiOutput DragMoveAlert(string inputArgs)
        {
            return SendAlertCommand(DragMoveAlertInput.ApiName);
        }

        private ApiOutput MinimizeAlert(string inputArgs)
        {
            return SendAlertCommand(MinimizeAlertInput.ApiName);
        }

        /// <summary>
        /// Any exception, including one raised by ProcessResponse on a null reply, becomes Failure
        /// with the exception text.
        /// </summary>
        private ApiOutput SendAlertCommand(string api)
        {
            try
            {
                return _handlerAlertMap.TryGetValue(api, out AlertApiType alertApiType)
                    ? ProcessResponse(api, _callback.SendCommand<Status>(new AlertApiMessage { Type = alertApiType }))
                    : new ApiOutput { Status = Status.UnsupportedApi };
            }
            catch (Exception e)
            {
                _config.Logger.Error(e, "Exception in {Api}", api);
                return new ApiOutput { Status = Status.Failure, Error = e.Message };
            }
        }

        /// <summary>
        /// Order matters: empty args are rejected before the name lookup, and the format check runs
        /// before anything is sent, so malformed JSON never reaches the callback.
        /// </summary>
        private ApiOutput SendAlertCommand<T>(string api, string inputArgs)
        {
            try
            {
                if (string.IsNullOrEmpty(inputArgs))
                {
                    _config.Logger.Error("Empty Input Args");
                    return new ApiOutput { Status = Status.EmptyInputArgs };
                }

                if (!_handlerAlertMap.TryGetValue(api, out AlertApiType alertApiType))
                {
                    return new ApiOutput { Status = Status.UnsupportedApi };
                }

                // The result is discarded; the call only throws JsonException on malformed text,
                // e.g. width "abc" for displayAlert, which the first catch maps to
                // InputArgsInBadFormat. The text as received is what gets sent.
                JsonConvert.DeserializeObject<T>(inputArgs);

                var response = _callback.SendCommand<Status>(new AlertApiMessage
                    { Type = alertApiType, Arguments = inputArgs });

                return ProcessResponse(api, response);
            }
            catch (JsonException e)
            {
                _config.Logger.Error(e, "Exception in {Api}", api);
                return new ApiOutput { Status = Status.InputArgsInBadFormat };
            }
            catch (Exception e)
            {
                _config.Logger.Error(e, "Exception in {Api}", api);
                return new ApiOutput { Status = Status.Failure, Error = e.Message };
            }
        }

        /// <summary>
        /// There are three outcomes. A false Result means the command itself failed and yields
        /// Failure with a message. A Success payload yields Success. Any other payload status is
        /// returned unchanged.
        /// </summary>
        private ApiOutput ProcessResponse(string api, MessageBase<Status> response)
        {
            if (!response.Result)
            {
                _config.Logger.Error("Exception in AlertApiMessage command for {ApiName}", api);
                return new ApiOutput { Status = Status.Failure, Error = $"Exception in AlertApiMessage command {api}" };
            }

            if (response.Payload == Status.Success)
            {
                _config.Logger.Information("{ApiName} succeeded", api);
                return new ApiOutput { Status = Status.Success };
            }

            _config.Logger.Error("{ApiName} falied with status : {Payload}", api, response.Payload);

            return new ApiOutput { Status = response.Payload };
        }
    }
}

/*
 * Dispatches the core bridge API commands: downloading, saving and finding messages, updating a
 * message's local inbox state, running a message or its script, and applying an experiment.
 * Process rejects empty arguments, logs the call, then runs the handler chosen case-insensitively
 * from a name-to-function map. Each handler deserializes its JSON, builds a command message and
 * sends it synchronously through the product callback. Exceptions from any handler are caught once
 * in Process: JsonException becomes InputArgsInBadFormat and anything else becomes Failure with
 * the exception text.
 */
using Serilog;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using DryIocAttributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    [ExportEx(typeof(IApiHandler))]
    public class CoreApiHandler : IApiHandler
    {
        private readonly Common.IOxygenConfiguration _config;
        private readonly Dictionary<string, Func<string, ApiOutput>> _handlerApiMap;
        private readonly INcpProductCallback _callback;

        public CoreApiHandler(Common.IOxygenConfiguration config, INcpProductCallback callback)
        {
            _config = config;
            _callback = callback;
            _handlerApiMap = ConstructApiHandlerMap();
        }

        public bool CanProcess(ApiInput input)
        {
            return _handlerApiMap.ContainsKey(input.Command);
        }

        public ApiOutput Process(ApiInput input)
        {
            try
            {
                // Checked before the map lookup, so an unknown command with empty args reports
                // EmptyInputArgs rather than UnsupportedApi.
                if (string.IsNullOrEmpty(input.Args))
                {
                    _config.Logger.Error("Empty Input Args");
                    return new ApiOutput { Status = Status.EmptyInputArgs };
                }

                // downloadMessage args are masked as "***" because they contain the password and
                // salt.
                _config.Logger.Information("core api {Api} invoked with parameters {InputArgs}", input.Command,
                    string.Equals(input.Command, DownloadMessageInput.ApiName, StringComparison.OrdinalIgnoreCase)
                        ? "***"
                        : input.Args);

                return _handlerApiMap.TryGetValue(input.Command, out var apiFunc)
                    ? apiFunc(input.Args)
                    : new ApiOutput {Status = Status.UnsupportedApi};
            }
            catch (JsonException e)
            {
                // Json.NET reader and serialization errors both derive from JsonException, so
                // malformed text and missing required fields end here.
                _config.Logger.Error(e, "JsonException in {Class}.{Method} for {Api}", GetType().Name, "Process",
                    input.Command);
                return new ApiOutput { Status = Status.InputArgsInBadFormat };
            }
            catch (Exception e)
            {
                _config.Logger.Error(e, "Exception in {Class}.{Method} for {Api}", GetType().Name, "Process",
                    input.Command);
                return new ApiOutput {Status = Status.Failure, Error = e.Message};
            }
        }

        private Dictionary<string, Func<string, ApiOutput>> ConstructApiHandlerMap()
        {
            // The saveMessage key is a literal; the others come from the input types' ApiName
            // fields.
            return new Dictionary<string, Func<string, ApiOutput>>(StringComparer.OrdinalIgnoreCase)
            {
                {DownloadMessageInput.ApiName, DownloadMessage},
                {"saveMessage", SaveMessage},
                {FindMessageListInput.ApiName, FindMessageList},
                {UpdateLocalInboxMessageStateInput.ApiName, UpdateLocalInboxState},
                {ExecuteImmediatelyInput.ApiName, ExecuteImmediately},
                {ExecuteScriptInput.ApiName, ExecuteScript},
                {ApplyExperimentInput.ApiName, ApplyExperiment}
            };
        }

        /// <summary>
        /// The callback's reply is not examined: once SendCommand returns, the result is Success.
        /// MessageId becomes the FileStorage Name, while password and salt travel beside the
        /// storage data.
        /// </summary>
        private ApiOutput DownloadMessage(string inputArgs)
        {
            var input = JsonConvert.DeserializeObject<DownloadMessageInput>(inputArgs);

            _callback.SendCommand<Nil>(new Dalrotia.Oxygen.Ncp.Commands.DownloadMessage
            {
                Data = new FileStorage
                {
                    Uri = input.MessageURL,
                    ContentDigest = input.MessageDigest,
                    ContentLength = input.MessageLength,
                    ContentType = input.MessageContentType,
                    Name = input.MessageId
                },
                Password = input.Password,
                Salt = input.Salt
            });

            return new ApiOutput {Status = Status.Success};
        }

        /// <summary>
        /// Args are deserialized straight into MCRecordData, and the reply is not examined.
        /// </summary>
        private ApiOutput SaveMessage(string inputArgs)
        {
            var messageData = JsonConvert.DeserializeObject<MCRecordData>(inputArgs);

            _callback.SendCommand<Nil>(new Dalrotia.Oxygen.Ncp.Commands.SaveMessage {Data = messageData});

            return new ApiOutput { Status = Status.Success };
        }

        /// <summary>
        /// Builds the query from every top-level key of the JSON object, not just
        /// FindMessageListInput's fields; values become strings and empty ones are dropped.
        /// Example: {"messageId":"m1","messageCategory":""} yields a query holding only messageId =
        /// "m1".
        /// </summary>
        private ApiOutput FindMessageList(string inputArgs)
        {
            JObject inputObject = JObject.Parse(inputArgs);

            Dictionary<string, object> searchCollection = new Dictionary<string, object>();

            foreach (KeyValuePair<string, JToken> item in inputObject)
            {
                if (item.Value?.ToString() != string.Empty)
                {
                    searchCollection.Add(item.Key, item.Value.ToString());
                }
            }

            // Every value was empty, so an empty list is returned without calling the callback.
            if (searchCollection.Count == 0)
            {
                _config.Logger.Information("Empty Search Collection");

                return new ApiOutput
                {
                    Status = Status.Success,
                    Response = JsonConvert.SerializeObject(
                        new FindMessageListOutput { MCRecordList = new List<MCRecordData>() }),
                    ResponseKey = "mcRecordList"
                };

            }

            // The reply payload is serialized under mcRecordList, the same key given in
            // ResponseKey.
            var response = _callback.SendCommand<List<MCRecordData>>(new GetMessageList { Query = searchCollection });

            return new ApiOutput
            {
                Status = Status.Success,
                Response = JsonConvert.SerializeObject(new FindMessageListOutput { MCRecordList = response.Payload }),
                ResponseKey = "mcRecordList"
            };
        }

        private ApiOutput UpdateLocalInboxState(string inputArgs)
        {
            UpdateLocalInboxMessageStateInput input = JsonConvert.DeserializeObject<UpdateLocalInboxMessageStateInput>(inputArgs);

            var response = _callback.SendCommand<Nil>(new UpdateLocalStateMessage{NcpMessageId = input.MessageId, State = input.MessageState });

            _config.Logger.Debug("Update Local Message State to {State} for {MessageId} : result = {Result}",input.MessageState,input.MessageId,response.Result);

            // Result false (no stored record for the id) maps to IdDoesNotExist rather than Failure.
            return new ApiOutput { Status = response.Result ? Status.Success : Status.IdDoesNotExist};

        }
        /// <summary>
        /// Reply ignored; Success means only that the command was sent without an exception.
        /// </summary>
        private ApiOutput ExecuteImmediately(string inputArgs)
        {
            ExecuteImmediatelyInput args = JsonConvert.DeserializeObject<ExecuteImmediatelyInput>(inputArgs);

            _callback.SendCommand<Nil>(new ExecuteImmediatelyCommand { NcpMessageId = args.MessageId });

            return new ApiOutput { Status = Status.Success };
        }

        private ApiOutput ExecuteScript(string inputArgs)
        {
            ExecuteScriptInput args = JsonConvert.DeserializeObject<ExecuteScriptInput>(inputArgs);

            var response = _callback.SendCommand<Status>(new ExecuteScriptMessage {  NcpMessageId = args.MessageId, MaxExecutionTime = args.MaxExecutionTime, ScriptMode = args.ScriptMode, AdditionalParams = args.AdditionalParams });

            // A null reply or a false Result becomes a plain Failure with no error text.
            if(response == null || !response.Result)
            {
                _config.Logger.Error("Failed to execute script {Args}", inputArgs);
                return new ApiOutput { Status = Status.Failure };
            }

            _config.Logger.Debug("ExecuteScript {Args} = {Status}", inputArgs, response.Payload);

            // Otherwise the script's own Status is returned unchanged, so a non-Success status can
            // come back from a call that was delivered.
            return new ApiOutput { Status = response.Payload};
        }

        private ApiOutput ApplyExperiment(string inputArgs)
        {
            // Required.Always on enabled, name and group makes a missing field throw here, and
            // Process reports it as InputArgsInBadFormat.
            ApplyExperimentInput args = JsonConvert.DeserializeObject<ApplyExperimentInput>(inputArgs);


            var response = _callback.SendCommand<Nil>(new ApplyExperimentMessage {  Experiment = args });

            if (response == null || !response.Result)
            {
                _config.Logger.Error("Failed to apply experiment {Args}", inputArgs);
                return new ApiOutput { Status = Status.Failure };
            }

            _config.Logger.Debug("ApplyExperiment Succeeded for {Args}", inputArgs);

            return new ApiOutput { Status = Status.Success};
        }
    }
}

/*
 * Turns alert API messages into .NET events and status replies. Process picks a handler by the
 * message type. Each handler parses the JSON argument string where it has one, raises the matching
 * event synchronously so subscribers can fill in a result, and wraps that result in a successful
 * MessageBase<Status>. Unknown types, and any exception thrown while parsing or inside a
 * subscriber, end in a reply whose Result is false, so every call returns a message. Position
 * codes from the JSON are mapped to the position enum by the nested argument class, and the
 * display path reuses that mapping.
 */
using System;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Common.Ncp.Bridge.Api;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;
using ILogger = Serilog.ILogger;
using System.Diagnostics.CodeAnalysis;
using Dalrotia.Spotlight.Common.Utils.Logging;

#nullable enable

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    /// <summary>
    ///     Handles alert windows API calls
    /// </summary>
    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    [ExportEx(typeof(INcpAlertApiHandler), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class NcpAlertApiHandler : INcpAlertApiHandler
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpAlertApiHandler>();

        /// <inheritdoc />
        public event EventHandler<InitializeAlertEventArgs>? InitializeAlertInvoked;
        /// <summary>
        /// Each event is raised from inside Process, so subscribers run synchronously on the
        /// caller's thread and an exception they throw becomes a failure reply.
        /// </summary>
        public event EventHandler<CloseAlertEventArgs>? CloseAlertInvoked;
        public event EventHandler<DisplayAlertEventArgs>? DisplayAlertInvoked;
        public event EventHandler<EventArgs>? MinimizeAlertInvoked;
        /// <summary>
        /// Carries no data; NcpAlertDragMoveBehavior subscribes here and starts the native window
        /// move itself.
        /// </summary>
        public event EventHandler? DragMoveInvoked;

        /// <inheritdoc />
        public MessageBase Process(AlertApiMessage args)
        {
            // The try covers parsing and event dispatch alike. Malformed JSON, a null
            // deserialization result (which throws on first member access) or a throwing
            // subscriber all produce the same failure reply as an unknown type.
            try
            {
                // Handle alert API requests
                switch (args.Type)
                {
                    case AlertApiMessage.AlertApiType.Initialize:
                        return HandleInitializeAlert(args.Arguments);

                    case AlertApiMessage.AlertApiType.Close:
                        return HandleCloseAlert(args.Arguments);
                       
                    case AlertApiMessage.AlertApiType.Display:
                        return HandleDisplayAlert(args.Arguments);

                    case AlertApiMessage.AlertApiType.Minimize:
                        return HandleMinimizeAlert(args.Arguments);

                    case AlertApiMessage.AlertApiType.DragMove:
                        return HandleDragMoveAlert();

                    // Unknown types are logged and answered with Result false and no payload set.
                    default:
                        _logger.Error("Unknown alert request type: {RequestType}", args.Type);
                        var failure = new MessageBase<Status>();
                        failure.Result = false;
                        return failure;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unexpected exception thrown while processing alert API request");
                var failure = new MessageBase<Status>();
                failure.Result = false;
                return failure;
            }
        }

        private MessageBase HandleInitializeAlert(string args)
        {
            _logger.Information("Handling initializeAlert()");
           
            // Width and height arrive as integers and are widened to double by the
            // NcpAlertPosition constructor, which replaces values under 100 with defaults.
            InitializeAlertArguments initializeArguments = InitializeAlertArguments.FromJson(args);
            
            _logger.Information("Handling initializeAlert() - position {Position} width {Width} height {Height}",
                                initializeArguments.Position, initializeArguments.Width, initializeArguments.Height);
            
            NcpAlertPosition position = new NcpAlertPosition(initializeArguments.Position, initializeArguments.Width, initializeArguments.Height);
            
            InitializeAlertEventArgs eventArgs = new InitializeAlertEventArgs(initializeArguments.MessageId, position);

            // The reply is built only after every subscriber has returned, so Payload is whatever
            // Result the last subscriber left in eventArgs.
            InitializeAlertInvoked?.Invoke(this, eventArgs);
          
            var response = new MessageBase<Status> { Payload = eventArgs.Result };
            response.Result = true;
            return response;
        }

        private MessageBase HandleDisplayAlert(string args)
        {
            _logger.Information("Handling displayAlert()");

            // Display deserializes straight into DisplayAlertInput rather than through a FromJson
            // helper, but it reuses TranslatePosition, so unknown codes still map to BottomRight.
            DisplayAlertInput displayAlertInput = JsonConvert.DeserializeObject<DisplayAlertInput>(args);
            _logger.Information("Handling displayAlert() - position {Position} width {Width} height {Height}", displayAlertInput.Position, displayAlertInput.Width, displayAlertInput.Height);
            NcpAlertPosition position = new NcpAlertPosition(InitializeAlertArguments.TranslatePosition(displayAlertInput.Position), displayAlertInput.Width, displayAlertInput.Height);

            DisplayAlertEventArgs eventArgs = new DisplayAlertEventArgs(displayAlertInput.MessageId, displayAlertInput.Telemetry, position, displayAlertInput.AlertWindowStyle);
            DisplayAlertInvoked?.Invoke(this, eventArgs);

            var response = new MessageBase<Status> { Payload = eventArgs.Result };
            response.Result = true;
            return response;
        }

        private MessageBase HandleCloseAlert(string args)
        {
            _logger.Information("Handling closeAlert()");

            CloseAlertArguments closeArguments = CloseAlertArguments.FromJson(args); 
            CloseAlertEventArgs eventArgs = new CloseAlertEventArgs(closeArguments.MessageId, closeArguments.ClosingReason);

            CloseAlertInvoked?.Invoke(this, eventArgs);
          
            var response = new MessageBase<Status> { Payload = eventArgs.Result };
            response.Result = true;
            return response;
        }

        private MessageBase HandleMinimizeAlert(string args)
        {
            _logger.Information("Handling minimizeAlert");

            // Minimize passes no arguments to subscribers and replies with a default Status
            // payload.
            MinimizeAlertInvoked?.Invoke(this, EventArgs.Empty);

            var response = new MessageBase<Status> { Payload = default(Status) };
            response.Result = true;
            return response;
        }

        private MessageBase HandleDragMoveAlert()
        {
            _logger.Verbose("Handling dragMoveAlert");

            DragMoveInvoked?.Invoke(this, EventArgs.Empty);

            var response = new MessageBase<Status> { Payload = default(Status) };
            response.Result = true;
            return response;
        }

        /// <summary>
        /// Parsing has two steps: the JSON is read into string and int fields, then the string
        /// position code is mapped to the enum.
        /// </summary>
        private class InitializeAlertArguments
        {
            [SuppressMessage("Usage", "CA2240:Implement ISerie", Justification = "Only for json deserialization")]
            [Serializable]
            private class JsonParameters
            {
                public string? MessageId { get; set; }
                public string? Position { get; set; }
                public int Width { get; set; }
                public int Height { get; set; }
            }

            public string? MessageId { get; set; }
            public NcpAlertApiEnums.Position Position { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }

            public static InitializeAlertArguments FromJson(string json)
            {
                // A JSON document of null yields a null jsonParameters, and the member access
                // below then throws NullReferenceException. A missing Width or Height stays 0.
                var jsonParameters = JsonConvert.DeserializeObject<JsonParameters>(json);
                var arguments = new InitializeAlertArguments
                {
                    MessageId = jsonParameters.MessageId,
                    Position = TranslatePosition(jsonParameters.Position),
                    Width = jsonParameters.Width,
                    Height = jsonParameters.Height
                };

                return arguments;
            }

            /// <summary>
            /// Codes are matched case-sensitively. For example, "tl", an empty string or null all
            /// fall to the default and give BottomRight, the same as "BR".
            /// </summary>
            internal static NcpAlertApiEnums.Position TranslatePosition(string? position)
            {
                switch (position)
                {
                    case "TL":
                        return NcpAlertApiEnums.Position.TopLeft;

                    case "TR":
                        return NcpAlertApiEnums.Position.TopRight;

                    case "CTR":
                        return NcpAlertApiEnums.Position.Center;

                    case "BR":
                        return NcpAlertApiEnums.Position.BottomRight;

                    case "BL":
                        return NcpAlertApiEnums.Position.BottomLeft;

                    default:
                        return NcpAlertApiEnums.Position.BottomRight;
                }
            }
        }
    }
}

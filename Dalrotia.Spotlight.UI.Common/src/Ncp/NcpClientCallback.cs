/*
 * Forwards product commands to the NCP service through INcpServiceClient. A failed response or a
 * null message becomes a new MessageBase with Result false instead of an exception. The async
 * variant runs the same synchronous path on the thread pool.
 */
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Ncp
{
    [ExportEx(typeof(INcpProductCallback), IfAlreadyExported = IfAlreadyExported.Keep)]
    public class NcpClientCallback : INcpProductCallback
    {
        private readonly INcpServiceClient _client;
        public string MessageId { get; set; }

        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpClientCallback>(Component.UI);

        public NcpClientCallback(INcpServiceClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Two failure paths return Result false: a non-Success response code, or a success whose
        /// Message is null. The command arguments are logged only on success.
        /// </summary>
        public virtual MessageBase<T> SendCommand<T>(MessageBase args)
        {
            _logger.Information("Sending command {Name} to ncp service", args.Name);

            var sendCommandArgs = new NcpSendCommandArgs{ Message = args };

            var response = _client.SendCallbackCommand<T>(sendCommandArgs);

            if (response.Response != EResponse.Success)
            {
                _logger.Warning("Send command {Name} failed : {Response}", args.Name, response.Response);

                return new MessageBase<T>{ Result = false };
            }

            if (response.Message == null)
            {
                _logger.Warning("Send command {Name} returned a null response", args.Name);

                return new MessageBase<T>{ Result = false };
            }

            _logger.Information("Command Arguments: {CommandArguments}", args);
            return response.Message;
        }

        /// <summary>
        /// Moves the blocking service call onto a thread-pool thread, so the caller's thread is not
        /// held while it waits.
        /// </summary>
        public virtual async Task<MessageBase<T>> SendCommandAsync<T>(MessageBase args)
        {
            return await Task.Run(() => SendCommand<T>(args));
        }
    }
}

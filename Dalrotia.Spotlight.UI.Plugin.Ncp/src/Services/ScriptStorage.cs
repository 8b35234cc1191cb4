using System.Text;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    /// <summary>
    /// Reads the bridge and evaluator scripts the service has stored; null when it has none of that
    /// name and version.
    /// </summary>
    internal sealed class ScriptStorage : IScriptStorage
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScriptStorage>(Component.UI);
        private readonly INcpProductCallback _callback;

        public ScriptStorage(INcpProductCallback callback)
        {
            _callback = callback;
        }

        public string GetBridgeScript(int bridgeVersion)
        {
            var response = _callback.SendCommand<IFileStorage>(new GetPlatformBridgeMessage { BridgeVersion = bridgeVersion });
            if (!response.Result || response.Payload == null)
            {
                _logger.Error("No platform bridge script found with version: {BridgeVersion}", bridgeVersion);
                return null;
            }

            // Decoded as the message windows decode it, with the system's default code page.
            return Encoding.Default.GetString(response.Payload.Data);
        }

        public string GetEvaluatorScript(string evaluatorName, int evaluatorVersion)
        {
            var response = _callback.SendCommand<IFileStorage>(new GetEvaluatorMessage
            {
                EvaluatorName = evaluatorName,
                EvaluatorVersion = evaluatorVersion
            });
            if (!response.Result || response.Payload == null)
            {
                _logger.Error("No evaluator script found with name: {EvaluatorName} | version {EvaluatorVersion}", evaluatorName, evaluatorVersion);
                return null;
            }

            return Encoding.Default.GetString(response.Payload.Data);
        }
    }
}

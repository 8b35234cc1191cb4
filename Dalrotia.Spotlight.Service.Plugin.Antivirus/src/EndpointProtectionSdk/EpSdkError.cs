/*
 * Error value carried by the SDK wrappers' Result types: a ReturnCode plus descriptive text. Log
 * picks the severity from the code: ConnectionTimeout and NotConnected at Warning,
 * OperationCanceledByUser at Information, and every other code at Error. ToString puts the code
 * before the description, for example "NotConnected Not connected to EP.".
 */
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    public class EpSdkError
    {
        public ReturnCode Code { get; }
        public string Description { get; }
        
        public EpSdkError(ReturnCode returnCode, string description)
        {
            Code = returnCode;
            Description = description;
        }

        public void Log(ILogger logger, string message)
        {
            switch (Code)
            {
                case ReturnCode.ConnectionTimeout:
                case ReturnCode.NotConnected:
                    logger.Warning("{Message}, EpSdkError: {Error}", message, this);
                    break;
                case ReturnCode.OperationCanceledByUser:
                    logger.Information("{Message}, EpSdkError: {Error}", message, this);
                    break;
                default:
                    logger.Error("{Message}, EpSdkError: {Error}", message, this);
                    break;
            }
        }
        public override string ToString()
        {
            return $"{Code} {Description}";
        }
    }
}

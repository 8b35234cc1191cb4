/*
 * Pairs a ReturnCode with a description, formats both as one string, and logs the pair at a
 * severity picked from the code.
 */
using Serilog;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public class EpSdkError
    {
        public EpSdkError(ReturnCode returnCode, string description)
        {
            Code = returnCode;
            Description = description;
        }

        public ReturnCode Code { get; }

        public string Description { get; }

        public void Log(ILogger logger, string message)
        {
            // A user cancel is logged as information, a blocked popup or an unavailable service as
            // a warning, and every other code as an error; the error object goes in as the Error
            // property and renders through ToString.
            switch (Code)
            {
                case ReturnCode.OperationCanceledByUser:
                    logger.Information("{Message}, EpSdkError: {Error}", message, this);
                    break;
                case ReturnCode.BlockedforPopupwithoutUser:
                case ReturnCode.ServiceNotAvailable:
                    logger.Warning("{Message}, EpSdkError: {Error}", message, this);
                    break;
                default:
                    logger.Error("{Message}, EpSdkError: {Error}", message, this);
                    break;
            }
        }

        public override string ToString()
        {
            // E.g. code ServiceNotAvailable with description "timeout" gives "ServiceNotAvailable
            // timeout".
            return $"{Code} {Description}";
        }
    }
}

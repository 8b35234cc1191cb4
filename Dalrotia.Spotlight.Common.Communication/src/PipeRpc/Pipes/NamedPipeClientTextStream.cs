/*
 * Client end of the named-pipe text channel: it opens a duplex pipe on the local machine with
 * write-through asynchronous I/O and identification-level impersonation, so the server can
 * identify the client but not act as it. Connect blocks up to the given timeout and returns a
 * bool. It logs a timeout as a warning and any other failure as an error instead of throwing.
 */
using System;
using System.IO.Pipes;
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    internal sealed class NamedPipeClientTextStream : NamedPipeTextStream<NamedPipeClientStream>, INamedPipeClientTextStream
    {
        public NamedPipeClientTextStream(string pipeName)
            : base(pipeName, CreateStream(pipeName), LoggerFactory.GetLogger<NamedPipeClientTextStream>())
        {
        }

        public bool Connect(TimeSpan timeout)
        {
            try
            {
                Logger.Verbose("Connecting to pipe {PipeName} (timeout: {Timeout})", PipeName, timeout);
                // The timeout is passed as whole milliseconds; the cast truncates any fraction.
                InnerStream.Connect((int)timeout.TotalMilliseconds);
                Logger.Verbose("Successfully connected to pipe {PipeName}", PipeName);
                return true;
            }
            catch (TimeoutException tex)
            {
                Logger.Warning(tex, "Could not connect to {PipeName} within given timeout {Timeout}", PipeName, timeout);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to connect to {PipeName}", PipeName);
            }

            return false;
        }

        private static NamedPipeClientStream CreateStream(string pipeName)
        {
            return new NamedPipeClientStream(
                ".",
                pipeName,
                PipeDirection.InOut,
                PipeOptions.WriteThrough | PipeOptions.Asynchronous,
                TokenImpersonationLevel.Identification);
        }
    }
}

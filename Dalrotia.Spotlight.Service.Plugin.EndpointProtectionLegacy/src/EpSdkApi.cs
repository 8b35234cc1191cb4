/*
 * Runs calls against the endpoint protection SDK and returns Result values instead of throwing.
 * Each entry point first checks that the SDK is installed and the client is connected, then runs
 * the caller's code and maps exception types to EpSdkError return codes. Elevated calls let the
 * caller record operations on a MessageRecorderAdapter, then send them through one of two recorder
 * methods. Connected re-raises the reconnecting client's event.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using MessageRpc.Net;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class EpSdkApi : IEpSdkApi
    {
        public event EventHandler Connected;

        public EpSdkApi(IEndpointProtectionInfo endpointProtectionInfo, IReconnectingClient reconnectingClient, IEpSdkClient epSdkClient)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _reconnectingClient = reconnectingClient;
            _epSdkClient = epSdkClient;

            // The forwarding is wired only if the SDK was installed when this object was built;
            // the check is not repeated later, so otherwise Connected never fires.
            if (endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                _reconnectingClient.Connected += (sender, args) => { Connected?.Invoke(sender, args); };
            }
        }

        /// <summary>
        /// The install check comes first, so an absent SDK reports EpNotInstalled rather than
        /// CannotConnect. Exceptions thrown by func become error results: a TimeoutException yields
        /// ReturnCode.Timeout carrying its message, and an unrecognised exception yields
        /// OtherError.
        /// </summary>
        public Result<TOut, EpSdkError> Invoke<TOut>(Func<TOut> func)
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.EpNotInstalled, "No EP SDK installation found."));
            }

            if (!_epSdkClient.IsConnected())
            {
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.CannotConnect, "Cannot connect to EP SDK service."));
            }

            try
            {
                return Result<TOut, EpSdkError>.Success(func.Invoke());
            }
            catch (NotConnectedException)
            {
                // Returning an EpSdkError directly relies on a conversion from EpSdkError to
                // Result<TOut, EpSdkError>.
                return new EpSdkError(ReturnCode.CannotConnect, "Not connected to EP.");
            }
            catch (Exception e) when (e is TimeoutException || e is ObjectDisposedException)
            {
                return new EpSdkError(ReturnCode.Timeout, e.Message);
            }
            catch (Exception e) when (e is RemoteException)
            {
                return new EpSdkError(ReturnCode.RemoteException, e.Message);
            }
            catch (Exception e)
            {
                return new EpSdkError(ReturnCode.OtherError, e.Message);
            }
        }

        public Dalrotia.Functional.Result<TOut, EpSdkError> InvokeAsTrusted<TOut>(Func<IEpSdkMessageRecorder, TOut> func)
        {
            return InvokeElevated(func, messageRecorder => messageRecorder.SendCallsWithoutUacForTrustedClients(null));
        }

        public Dalrotia.Functional.Result<TOut, EpSdkError> InvokeAsAdmin<TOut>(Func<IEpSdkMessageRecorder, TOut> func)
        {
            return InvokeElevated(func, messageRecorder => messageRecorder.SendCallsWithOnlyOneUac(null));
        }

        /// <summary>
        /// callerFunc runs first and its return value is kept, then elevatedFunc sends what was
        /// recorded; a false from it discards that value and yields RemoteException. There is no
        /// RemoteException catch here, so a thrown RemoteException reaches the final catch as
        /// OtherError.
        /// </summary>
        private Result<TOut, EpSdkError> InvokeElevated<TOut>(Func<IEpSdkMessageRecorder, TOut> callerFunc,
            Func<IEpSdkMessageRecorder, bool> elevatedFunc)
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.EpNotInstalled, "No EP SDK installation found."));
            }

            if (!_epSdkClient.IsConnected())
            {
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.CannotConnect, "Cannot connect to EP SDK service."));
            }

            try
            {
                // The cast requires the injected client to derive from EppClient; if it does not,
                // the InvalidCastException ends up as OtherError.
                var messageRecorder = new MessageRecorderAdapter((EppClient)_epSdkClient);
                var result = callerFunc.Invoke(messageRecorder);

                if (!elevatedFunc.Invoke(messageRecorder))
                {
                    return new EpSdkError(ReturnCode.RemoteException, "Failed to execute elevated operation.");
                }

                return Result<TOut, EpSdkError>.Success(result);
            }
            catch (NotConnectedException)
            {
                return new EpSdkError(ReturnCode.CannotConnect, "Not connected to EP.");
            }
            catch (Exception e) when (e is TimeoutException || e is ObjectDisposedException)
            {
                return new EpSdkError(ReturnCode.Timeout, e.Message);
            }
            catch (Exception e)
            {
                return new EpSdkError(ReturnCode.OtherError, e.Message);
            }
        }

        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IReconnectingClient _reconnectingClient;
        private readonly IEpSdkClient _epSdkClient;
    }
}

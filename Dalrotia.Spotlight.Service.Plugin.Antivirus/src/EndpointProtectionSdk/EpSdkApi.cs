/*
 * Acts as the gate through which the other SDK wrappers call into the endpoint protection SDK,
 * turning preconditions and exceptions into Result<TOut, EpSdkError> values instead of throwing.
 * Each call first checks that the SDK is installed and that the reconnecting client reports a
 * connection, then runs the caller's delegate and maps known exception types to ReturnCodes. The
 * elevated variants let the caller act on a MessageRecorder, then replay the recorded work with
 * RunAsTrusted or RunAsAdmin. Connected relays the reconnecting client's Connected event, which
 * other wrappers use to recreate their SDK objects.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using System;
using System.ServiceProcess;
using MessageRpc.Net;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IEpSdkApi))]
    internal sealed class EpSdkApi : IEpSdkApi
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        /// <summary>
        /// Lazy, so the reconnecting client is resolved only when the SDK is installed or when a
        /// call first gets past the install check.
        /// </summary>
        private readonly Lazy<IReconnectingClient> _reconnectingClient;
        private readonly Lazy<IEpSdkClient> _epSdkClient;

        public event EventHandler Connected;

        public EpSdkApi(IEndpointProtectionInfo endpointProtectionInfo, Lazy<IReconnectingClient> reconnectingClient, Lazy<IEpSdkClient> epSdkClient)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _reconnectingClient = reconnectingClient;
            _epSdkClient = epSdkClient;

            // When the SDK is not installed nothing is subscribed, so Connected never fires.
            if (endpointProtectionInfo.IsProtectionSdkInstalled)
                reconnectingClient.Value.Connected += (sender, args) => Connected?.Invoke(sender, args);
        }

        public Result<TOut, EpSdkError> Invoke<TOut>(Func<TOut> func)
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.NotInstalled, "No EP SDK installation found."));

            // For example, when the SDK is installed but disconnected, the call returns a
            // NotConnected error and func never runs.
            if (!_reconnectingClient.Value.IsConnected)
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.NotConnected, "Cannot connect to EP SDK service."));

            try
            {
                return Result<TOut, EpSdkError>.Success(func());
            }
            catch (NotConnectedException)
            {
                // The catch blocks return a bare EpSdkError, which relies on an implicit
                // conversion from EpSdkError to the Result type.
                return new EpSdkError(ReturnCode.NotConnected, "Not connected to EP.");
            }
            catch (Exception e) when (e is System.TimeoutException || e is ObjectDisposedException)
            {
                return new EpSdkError(ReturnCode.ConnectionTimeout, e.Message);
            }
            catch (Exception e) when (e is RemoteException)
            {
                // Only this plain path maps RemoteException to OperationCanceledByUser; in
                // InvokeElevated the same exception falls through to UnexpectedError.
                return new EpSdkError(ReturnCode.OperationCanceledByUser, e.Message);
            }
            catch (Exception e)
            {
                return new EpSdkError(ReturnCode.UnexpectedError, e.Message);
            }
        }
        
        public Result<TOut, EpSdkError> InvokeAsTrusted<TOut>(Func<IMessenger, TOut> func)
        {
            return InvokeElevated(func, messageRecorder => messageRecorder.RunAsTrusted());
        }

        public Result<TOut, EpSdkError> InvokeAsAdmin<TOut>(Func<IMessenger, TOut> func)
        {
            return InvokeElevated(func, messageRecorder => messageRecorder.RunAsAdmin());
        }

        private Result<TOut, EpSdkError> InvokeElevated<TOut>(Func<IMessenger, TOut> callerFunc, Func<MessageRecorder, bool> elevatedFunc)
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.NotInstalled, "No EP SDK installation found."));

            if (!_reconnectingClient.Value.IsConnected)
                return Result<TOut, EpSdkError>.Error(new EpSdkError(ReturnCode.NotConnected, "Cannot connect to EP SDK service."));

            try
            {
                var messageRecorder = new MessageRecorder((EppClient)_epSdkClient.Value);
                // callerFunc only records its calls here. The value it returns is what Success
                // carries; the elevated run contributes nothing but its bool.
                var result = callerFunc(messageRecorder);
                // When the elevated replay returns false, the result is an OperationCanceledByUser
                // error, even though callerFunc already produced a value.
                var success = elevatedFunc(messageRecorder);
                return success
                    ? Result<TOut, EpSdkError>.Success(result)
                    : new EpSdkError(ReturnCode.OperationCanceledByUser, "Failed to execute elevated operation.");
            }
            catch (NotConnectedException)
            {
                return new EpSdkError(ReturnCode.NotConnected, "Not connected to EP.");
            }
            catch (Exception e) when (e is System.TimeoutException || e is ObjectDisposedException)
            {
                return new EpSdkError(ReturnCode.ConnectionTimeout, e.Message);
            }
            catch (Exception e)
            {
                return new EpSdkError(ReturnCode.UnexpectedError, e.Message);
            }
        }
    }
}

/*
 * Defines the connection states, error codes and status-change payload that the VPN service
 * interface raises through its StatusChanged event. The payload pairs a state with an error code
 * and a free-text message.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public enum VpnConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        /// <summary>
        /// Unknown gets 4 by implicit numbering, and Invalid is pinned to 6, so no member has the
        /// value 5.
        /// </summary>
        Unknown,
        Invalid = 6,
        /// <summary>
        /// NotConnected shares the value 0 with Disconnected, so ToString on either value may print
        /// the other name.
        /// </summary>
        NotConnected = Disconnected
    }

    [Serializable]
    public enum VpnErrorCode
    {
        NoError = 0,
        DnsError = 1,
        NetworkError = 2,
        ServerError = 3,
        Fatal = 5,
        TrafficLimitReached = 7,
        TapAdapterError = 8,
        SystemRestartRequired = 9,
        UdpErrorReconnecting = 11,
        GeneralError = 104,
        ConnectedError = 106,
        PingReset = 109,
        DecryptionError = 110,
        TlsError = 112,
        AuthError = 113,
        ServiceNotReachable = 201,
        /// <summary>
        /// Members without explicit values continue from 201, so None is 202, Success is 203 and so
        /// on, never colliding with the numbered codes above.
        /// </summary>
        None,
        Success,
        UserCancelled,
        SessionFailed,
        SessionLimitExceeded,
        VpnAppStarted,
        CloseApp,
        CloseServer,
        ChainedSSLCertValidationError,
        SpecialPremiumLogin,
        HandleProxyTimeout,
        TcpFatalError,
        ConnectionReset,
        IpHandlerFailed,
        NoTapAdapter,
        AdapterCreated,
        NotImplemented,
        VpnTrialTrafficLimitError,
        VpnServiceError
    }

    [Serializable]
    public sealed class VpnConnectionStatusEventArgs : DefaultArgs
    {
        public VpnConnectionStatus Status { get; set; }
        public VpnErrorCode ErrorCode { get; set; }
        public string Message { get; set; }
    }
}

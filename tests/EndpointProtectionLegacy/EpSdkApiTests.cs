using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy;
using MessageRpc.Net;
using Xunit;

namespace Spotlight.Tests.EndpointProtectionLegacy
{
    /// <summary>
    /// EpSdkApi, through which every call of the legacy plug-in to the endpoint protection SDK runs.
    /// </summary>
    public class EpSdkApiTests
    {
        [Fact]
        public void A_call_runs_only_with_the_sdk_installed_and_connected()
        {
            var runs = 0;
            Func<int> call = () => ++runs;

            Assert.Equal(ReturnCode.EpNotInstalled, Code(new EpSdkApi(new Installation(false), new Reconnecting(), new SdkClient(true)).Invoke(call)));
            Assert.Equal(ReturnCode.CannotConnect, Code(new EpSdkApi(new Installation(true), new Reconnecting(), new SdkClient(false)).Invoke(call)));
            Assert.Equal(0, runs);

            Assert.Equal(1, new EpSdkApi(new Installation(true), new Reconnecting(), new SdkClient(true)).Invoke(call).Match(value => value, _ => -1));
        }

        [Fact]
        public void Failures_of_the_call_come_back_as_error_codes()
        {
            var api = new EpSdkApi(new Installation(true), new Reconnecting(), new SdkClient(true));

            Assert.Equal(ReturnCode.CannotConnect, Code(api.Invoke<int>(() => throw new NotConnectedException())));
            Assert.Equal(ReturnCode.Timeout, Code(api.Invoke<int>(() => throw new TimeoutException())));
            Assert.Equal(ReturnCode.Timeout, Code(api.Invoke<int>(() => throw new ObjectDisposedException("client"))));
            Assert.Equal(ReturnCode.RemoteException, Code(api.Invoke<int>(() => throw new RemoteException("denied"))));
            Assert.Equal(ReturnCode.OtherError, Code(api.Invoke<int>(() => throw new ArgumentOutOfRangeException("action"))));
        }

        [Fact]
        public void Connected_is_passed_on_only_when_the_sdk_is_installed()
        {
            var reconnecting = new Reconnecting();
            var installed = new EpSdkApi(new Installation(true), reconnecting, new SdkClient(true));
            var missing = new EpSdkApi(new Installation(false), reconnecting, new SdkClient(true));
            var installedRaised = 0;
            var missingRaised = 0;
            installed.Connected += (sender, args) => installedRaised++;
            missing.Connected += (sender, args) => missingRaised++;

            reconnecting.RaiseConnected();

            Assert.Equal(1, installedRaised);
            Assert.Equal(0, missingRaised);
        }

        private static ReturnCode? Code<T>(Result<T, EpSdkError> result) => result.Match(_ => (ReturnCode?)null, error => error.Code);

        private sealed class Installation : IEndpointProtectionInfo
        {
            public Installation(bool installed) => IsProtectionSdkInstalled = installed;
            public bool IsProtectionSdkInstalled { get; }
            public bool IsThirdPartyProtectionSdkInstalled => false;
            public string InstallPath => string.Empty;
            public bool IsFirewallSupported => false;
            public bool IsChangingAutoAllowTrustedAppsSupported => false;
            public Maybe<Version> Version => Maybe<Version>.None;
            public Version EppFirst2025Version => new Version(1, 0);
        }

        private sealed class Reconnecting : IReconnectingClient
        {
            public event EventHandler Connected;
            public bool IsConnected => true;
            public void RaiseConnected() => Connected?.Invoke(this, EventArgs.Empty);
        }

        private sealed class SdkClient : IEpSdkClient
        {
            private readonly bool _connected;
            public SdkClient(bool connected) => _connected = connected;
            public event EventHandler OnConnected;
            public event EventHandler OnUnexpectedDisconnect;
            public bool IsConnected() => _connected;
            public void Connect(int timeout) { }
            public void Dispose() { }
        }
    }
}

/*
 * Wraps the endpoint protection SDK's AMSI component and re-raises each of its alerts as an
 * AmsiDetection event. The constructor subscribes to the SDK API's Connected event and then tries
 * to create an Amsi instance at once. Every later connection creates and subscribes another
 * instance. Creation runs through IEpSdkApi.Invoke, so when the SDK is missing or disconnected the
 * attempt yields an error result instead of throwing, and no alerts arrive until a connection
 * succeeds.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using System;
using IAmsi = Dalrotia.EndpointProtection.IAmsi;
using IAmsiApi = Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces.IAmsiApi;
using IEpSdkApi = Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces.IEpSdkApi;
using IEpSdkClient = Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces.IEpSdkClient;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IAmsiApi))]
    internal class AmsiApi : IAmsiApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        public event EventHandler<AmsiDetection> AmsiDetection;

        public AmsiApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // Subscribing before the first CreateInstance means that if the immediate attempt
            // fails, the next connection still produces an instance.
            _epSdkApi.Connected += OnConnected;
            CreateInstance();
        }

        private void OnConnected(object sender, EventArgs e)
        {
            CreateInstance();
        }

        private void OnAmsiAlertEvent(object sender, AmsiAlert e)
        {
            var args = new AmsiDetection
            {
                DataHash = e.dataHash,
                DataFile = e.dataFile,
                MalwareNames = e.malwareNames
            };

            // With no subscribers the alert is dropped.
            AmsiDetection?.Invoke(this, args);
        }

        private void CreateInstance()
        {
            // The returned Result is discarded; the only lasting effect is the alert subscription
            // made inside the delegate.
            _epSdkApi.Invoke<IAmsi>(() =>
            {
                // The cast requires the injected IEpSdkClient to derive from EppClient, as
                // EpSdkClient does. A failed cast is caught by Invoke and reported as
                // UnexpectedError.
                var instance = new Amsi((EppClient)_epSdkClient);
                instance.AmsiAlertEvent += OnAmsiAlertEvent;
                return instance;
            });
        }
    }
}

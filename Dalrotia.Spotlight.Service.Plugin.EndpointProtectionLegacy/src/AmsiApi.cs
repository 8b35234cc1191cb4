/*
 * Turns AMSI alerts from the endpoint protection SDK into AmsiDetection events. An Amsi object is
 * built through IEpSdkApi.Invoke at construction and again on every Connected event, each with
 * OnAmsiAlertEvent subscribed, so detections keep flowing after a reconnect.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal class AmsiApi : IAmsiApi
    {
        public event EventHandler<AmsiDetection> AmsiDetection;

        public AmsiApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // Subscribed before the first CreateInstance so that a connection coming up later
            // still gets an Amsi object.
            _epSdkApi.Connected += OnConnected;
            CreateInstance();
        }

        private void OnConnected(object sender, EventArgs e)
        {
            CreateInstance();
        }

        private void OnAmsiAlertEvent(object sender, AmsiAlert e)
        {
            var detection = new AmsiDetection
            {
                DataHash = e.dataHash,
                DataFile = e.dataFile,
                MalwareNames = e.malwareNames
            };
            AmsiDetection?.Invoke(this, detection);
        }

        private void CreateInstance()
        {
            // The returned Result is not examined, so when the SDK is missing, not connected, or
            // the factory throws, no Amsi exists until the next Connected event.
            _epSdkApi.Invoke<IAmsi>(() =>
            {
                var amsi = new Amsi((EppClient)_epSdkClient);
                amsi.AmsiAlertEvent += OnAmsiAlertEvent;
                return amsi;
            });
        }

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
    }
}

/*
 * Opens a payment URL in the default browser after posting an ACP action of type
 * "keepconnectionopen" to the launcher's /actions resource. Both Open overloads run that post
 * first and then return whatever the browser launcher returns.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Newtonsoft.Json;
using Request = Dalrotia.Spotlight.Common.Interface.Acp.Request;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IBrowserPaymentUrlOpener))]
    public class BrowserPaymentUrlOpener : IBrowserPaymentUrlOpener
    {
        private readonly IAcpClient _acpClient;
        private readonly IDefaultBrowserLauncher _browserLauncher;

        public BrowserPaymentUrlOpener(IAcpClient acpClient,
            IDefaultBrowserLauncher browserLauncher)
        {
            _acpClient = acpClient;
            _browserLauncher = browserLauncher;
        }

        public bool Open(Uri uri)
        {
            KeepConnectionOpen();
            return _browserLauncher.Open(uri);
        }

        public bool Open(Uri uri, uint sessionId)
        {
            KeepConnectionOpen();
            return _browserLauncher.Open(uri, sessionId);
        }

        /// <summary>
        /// Builds a JSON:API-style body, data.type "actions" with attributes.actiontype
        /// "keepconnectionopen", and posts it to launcher /actions.
        /// </summary>
        private void KeepConnectionOpen()
        {
            var request = JsonConvert.SerializeObject(
                new
                {
                    data = new
                    {
                        type = "actions",
                        attributes = new { actiontype = "keepconnectionopen" }
                    }
                });

            // The response callback discards its argument, so Open's result depends only on the
            // browser launcher and never on this post.
            _acpClient.Post(new Request("launcher", "/actions", request), _ => {});
        }
    }
}

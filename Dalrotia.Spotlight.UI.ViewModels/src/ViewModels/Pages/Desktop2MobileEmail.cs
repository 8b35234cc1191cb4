/*
 * Posts a recipient email address to the backend's deployment-URL endpoint. Send builds an
 * anonymous object with a campaign and Android platform filter and a recipient set to email only,
 * with no SMS and no subscription. It serializes that object with Json.NET and posts it to
 * "/v2/deployment-urls" on the "backend" service through IAcpClient. The caller gets no result;
 * the response callback only logs a warning with status and body when the status isn't 200 OK.
 */
#nullable enable
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Net;
    using Dalrotia.Spotlight.Common.Interface.Acp;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Newtonsoft.Json;
    using Serilog;

    public class Desktop2MobileEmail : IDesktop2MobileEmail
    {
        private readonly IAcpClient _acpClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<Desktop2MobileEmail>(Component.UI);

        public Desktop2MobileEmail(IAcpClient acpClient)
        {
            this._acpClient = acpClient;
        }

        public void Send(string email)
        {
            // Json.NET writes the anonymous type's property names exactly as spelled here, since
            // no serializer settings are passed.
            var requestArgs = new
            {
                Filter = new { Target = new { Campaign = "shar0", Platform = "android" } },
                Recipient = new { Email = email, SendEmail = true, SendSms = false, Subscribe = false },
            };

            var requestBody = JsonConvert.SerializeObject(requestArgs);
            var request = new Request("backend", "/v2/deployment-urls", requestBody);

            this._acpClient.Post(request, response =>
            {
                // Any status other than 200, including other 2xx codes, is logged as a warning,
                // and nothing is retried.
                if (response.HttpStatusCode != HttpStatusCode.OK)
                {
                    this._logger.Warning("Desktop2Mobile error sending email: {HttpStatusCode}, {Body}", response.HttpStatusCode, response.Body);
                }
            });
        }
    }
}

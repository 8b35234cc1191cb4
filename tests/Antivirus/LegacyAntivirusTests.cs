using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy;
using Newtonsoft.Json.Linq;
using Xunit;
using QuarantineType = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineType;

namespace Spotlight.Tests.Antivirus
{
    /// <summary>
    /// The older antivirus product answers the plug-in over ACP as the "antivirus" host.
    /// </summary>
    public class LegacyAntivirusTests
    {
        private readonly AcpMessageBroker _broker = new AcpMessageBroker("spotlight");
        private readonly List<Request> _requests = new List<Request>();

        private void Answer(HttpStatusCode status, object payload)
        {
            _broker.RegisterResource(new ResourceLocation("antivirus", "/quarantine"), request =>
            {
                _requests.Add(request);
                _broker.HandleResponse(Response.Create(request.Id, status, payload));
            });
        }

        [Fact]
        public void Quarantined_files_of_the_older_engine_are_listed_from_its_resource()
        {
            Answer(HttpStatusCode.OK, JObject.Parse(@"{""data"":[{""id"":""7"",""attributes"":{""infection_name"":""EICAR"",
                ""source_filepath"":""C:\\eicar.com"",""date"":""2024-05-06T07:08:09"",""type"":""file"",""clean"":false,""restored"":true}}]}"));

            var item = new AntivirusQuarantine(_broker).GetQuarantineItems().Single();

            Assert.Equal(("7", "EICAR", @"C:\eicar.com", QuarantineType.File, false, true),
                (item.Id, item.InfectionName, item.SourceFilePath, item.QuarantineType, item.Clean, item.Restored));
            Assert.Equal(new System.DateTime(2024, 5, 6, 7, 8, 9), item.Date);
        }

        [Fact]
        public void A_restore_the_older_engine_refuses_counts_every_item_as_failed()
        {
            Answer(HttpStatusCode.InternalServerError, null);

            var result = new AntivirusQuarantine(_broker).RestoreItems(new List<string> { "7", "8", "9" }, whitelistItems: true);

            Assert.Equal((3, 0, 0), (result.RestoreFailed, result.RestoredToSource, result.RestoredToDefault));
            var attributes = JObject.Parse(_requests.Single().GetRawPayload())["data"]["attributes"];
            Assert.Equal(("PUT", true, "7,8,9"), (_requests.Single().Verb, (bool)attributes["add_to_exclusionlist"], string.Join(",", attributes["quarantine_item_include"].Values<string>())));
        }
    }
}

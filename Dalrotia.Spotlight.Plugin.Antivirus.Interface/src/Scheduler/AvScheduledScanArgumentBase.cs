/*
 * Base for scheduled scan arguments, which are stored as JSON and read back by FromArguments,
 * which dispatches on the Id property to the custom-location or profile subclass. Each subclass
 * fixes Id to a constant and turns itself into AntivirusScanArgs for a scheduler task id.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler
{
    [DataContract]
    public abstract class AvScheduledScanArgumentBase
    {
        /// <summary>
        /// The Id that a scan-profile argument carries in its JSON.
        /// </summary>
        public const string ProfileIdentifier = "Profile";

        /// <summary>
        /// Each subclass returns a fixed discriminator, "Custom" or "Profile", that FromArguments
        /// reads to choose the type, so a new subclass also needs a matching case there.
        /// </summary>
        [DataMember]
        public abstract string Id { get; }

        [DataMember]
        public string Name { get; }

        [DataMember]
        public AvScanActionOnDetection ActionOnDetection { get; set; }

        public abstract AntivirusScanArgs ToAntivirusScanArgs(Guid taskId);

        protected AvScheduledScanArgumentBase(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            // Json.NET serializes the runtime subclass, so the output includes its Id and can be
            // passed back into FromArguments.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns the proper class (Custom or Profile) out of the serialized json string.
        /// </summary>
        public static AvScheduledScanArgumentBase FromArguments(string arguments)
        {
            // JObject.Parse throws when the text is not a JSON object, before any type dispatch
            // happens.
            JObject jObject = JObject.Parse(Guard.NotNullOrEmpty(arguments, nameof(arguments)));
            // The property name must match "Id" exactly, so "id" is not found; a missing Id leaves
            // type null, and the default branch throws.
            var type = jObject.Properties().FirstOrDefault(p => p.Name.Equals("Id"))?.Value.ToString();
            switch (type)
            {
                case "Custom":
                    return JsonConvert.DeserializeObject<AvScheduledScanCustomArgument>(arguments);
                case "Profile":
                    return JsonConvert.DeserializeObject<AvScheduledScanProfileArgument>(arguments);
                default:
                    throw new ArgumentException("Unexpected Id: " + type);
            }
        }
    }
}

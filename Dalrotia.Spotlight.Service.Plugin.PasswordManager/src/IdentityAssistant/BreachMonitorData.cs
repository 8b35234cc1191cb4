/*
 * Carries the email address sent to the breach monitor backend as the JSON field "email".
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    public class BreachMonitorData
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
    }
}

/*
 * Result of a storage read, with the fetched data as a single JSON object.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response {
    [Serializable]
    public class PwmStorageGetResponse : DefaultResponse {
        public JObject Object { get; set; }
    }
}

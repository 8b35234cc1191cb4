/*
 * Result of a storage key listing, returning the stored keys as a JSON array.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response {
    [Serializable]
    public class PwmStorageKeysResponse : DefaultResponse {
        public JArray Keys { get; set; }
    }
}

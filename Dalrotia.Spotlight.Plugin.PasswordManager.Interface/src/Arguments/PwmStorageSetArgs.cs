/*
 * Storage write request carrying the JSON object to be stored.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments {
    [Serializable]
    public class PwmStorageSetArgs : PwmStorageArgs {
        public JObject Object { get; set; }
    }
}

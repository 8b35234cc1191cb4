/*
 * Storage read request listing the keys whose values to fetch.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments {
    [Serializable]
    public class PwmStorageGetArgs : PwmStorageArgs {
        public string[] Keys { get; set; }
    }
}

/*
 * Storage removal request listing the keys whose entries to delete.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments {
    [Serializable]
    public class PwmStorageRemoveArgs : PwmStorageArgs {
        public string[] Keys { get; set; }
    }
}

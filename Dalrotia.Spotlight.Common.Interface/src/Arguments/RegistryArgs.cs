/*
 * Registry request messages: RegistryKeyArgs names a key, and RegistryValueArgs inherits that Key
 * and adds a value name.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region KeyArgs

    [Serializable]
    public class RegistryKeyArgs : DefaultArgs
    {
        public string Key { get; set; }
    }

    #endregion

    #region ValueArgs

    [Serializable]
    public class RegistryValueArgs : RegistryKeyArgs
    {
        public string ValueName { get; set; }
    }

    #endregion
}

/*
 * Holds one registry entry as Key, Item, ValueKind and an untyped Value, whose runtime type has to
 * match ValueKind.
 */
using System;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class RegistryStoreItem
    {
        public string Key { get; set; }
        public string Item { get; set; }
        public RegistryValueKind ValueKind { get; set; }
        public object Value { get; set; }
    }
}

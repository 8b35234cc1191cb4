using Microsoft.Win32;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    /// <summary>
    /// ValueData is typed object, so whatever it holds must itself be serializable, or serializing
    /// the whole request throws.
    /// </summary>
    [Serializable]
    public class RegistrySetValueArgs : RegistryValueArgs
    {
        /// <summary>
        /// The type of the data of the registry value to be saved.
        /// </summary>
        public RegistryValueKind ValueKind { get; set; }

        /// <summary>
        /// The data to be saved in the registry value, type must match the <see cref="ValueKind"/>.
        /// </summary>
        public object ValueData { get; set; }
    }
}

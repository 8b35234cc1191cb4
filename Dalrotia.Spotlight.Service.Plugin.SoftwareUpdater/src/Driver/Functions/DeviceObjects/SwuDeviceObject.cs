namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.DeviceObjects
{
    using System;

    /// <summary>
    /// Device data filled from a driver scan. All properties are plain strings with no validation.
    /// </summary>
    public sealed class SwuDeviceObject : IComparable
    {
        #region Public Properties

        public string DeviceClass { get; set; }

        public string DeviceClassGuid { get; set; }

        public string DeviceIconLarge { get; set; }

        public string DeviceName { get; set; }

        public string DeviceVersion { get; set; }

        public string FriendlyName { get; set; }

        public string HardwareId { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Compares the HardwareId values ordinally. The cast throws InvalidCastException for other
        /// types, and a null HardwareId sorts before any non-null value.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return string.CompareOrdinal(this.HardwareId, ((SwuDeviceObject)obj).HardwareId);
        }

        #endregion Public Methods
    }
}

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
        /// Returns 0 when the HardwareId hash codes are equal and 1 otherwise, never a negative
        /// value. The cast throws InvalidCastException for other types, and a null HardwareId on
        /// either side throws NullReferenceException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (this.HardwareId.GetHashCode() == ((SwuDeviceObject)obj).HardwareId.GetHashCode())
            {
                return 0;
            }

            return 1;
        }

        #endregion Public Methods
    }
}

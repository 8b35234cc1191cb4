/*
 * Holds one graphics adapter's name plus the vendor and device numbers, which are parsed as
 * hexadecimal from a device identifier string. The constructor is internal, so instances are
 * created only inside this assembly.
 */
using System;
using System.Globalization;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU
{
    public class GpuAdapter : IGpuAdapter
    {
        public string Name { get; }
        public int VendorId { get; }
        public int DeviceId { get; }

        internal GpuAdapter(string name, string pnpDeviceId)
        {
            Name = name;
            VendorId = ExtractId(pnpDeviceId, "VEN");
            DeviceId = ExtractId(pnpDeviceId, "DEV");
        }

        /// <summary>
        /// Finds idName followed by an underscore, ignoring case, and parses the hex digits up to
        /// the next ampersand or the end. For "VEN_1234&amp;DEV_ABCD" and "VEN", the tail
        /// "_1234&amp;DEV_ABCD" has its separator at 5, so the length is 4 and "1234" gives 4660.
        /// Null or empty input, a missing tag or unparsable digits give 0.
        /// </summary>
        static private int ExtractId(string input, string idName)
        {
            if (string.IsNullOrEmpty(input))
                return 0;

            var subInput = input.IndexOf(idName + "_", StringComparison.OrdinalIgnoreCase);
            if (subInput < 0)
                return 0;

            var hexValue = input.Substring(subInput).Substring(idName.Length);
            var separatorIndex = hexValue.IndexOf("&", StringComparison.OrdinalIgnoreCase);
            var hexLength = separatorIndex < 0 ? hexValue.Length - 1 : separatorIndex - 1;
            if (!int.TryParse(hexValue.Substring(1, hexLength), NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out int id))
                id = 0;

            return id;
        }
    }
}

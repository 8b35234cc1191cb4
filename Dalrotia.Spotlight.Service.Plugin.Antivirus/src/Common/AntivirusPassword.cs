/*
 * Encrypts a password with a public exponent and modulus given as decimal strings, and returns
 * decimal digits. The UTF-8 bytes are split into chunks, and each chunk becomes a number made of a
 * leading 1 and three digits per byte, which is then raised to the exponent modulo the modulus. A
 * null key, empty input or any exception yields an empty string.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Text;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public static class AntivirusPassword
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(AntivirusPassword), Component.Antivirus);
        
        public static string Encrypt(string password, AntivirusPublicKey publicKey)
        {
            try
            {
                if (publicKey != null)
                    return EncryptPassword(Encoding.UTF8.GetBytes(password), publicKey.Exponent, publicKey.Module);

                Logger.Warning("Invalid public key");
                return string.Empty;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to encrypt password");
                return string.Empty;
            }
        }

        private static string EncryptPassword(byte[] password, string exponent, string module)
        {
            if (!password.Any() || string.IsNullOrEmpty(exponent) || string.IsNullOrEmpty(module))
            {
                Logger.Verbose("Invalid password, exponent and/or module");
                return string.Empty;
            }

            var exp = BigInteger.Parse(exponent);
            var mod = BigInteger.Parse(module);

            var stringBuilder = new StringBuilder();
            var length = mod.ToString().Length;
            // Chunk size is the modulus's decimal digit count divided by 3 and rounded down, minus
            // one when above 1. For example, 309 digits give 103 and then 102 bytes, whose
            // 307-digit number stays shorter than the modulus.
            length = (length - (length % 3)) / 3;

            if (length > 1)
                length -= 1;

            var pos = 0;
            var len = password.Length;

            while (pos < password.Length)
            {
                if (length > len) length = len;
                string resultHex = RsaEncrypt(password.Skip(pos).Take(length).ToArray(), exp, mod).ToString();

                // Each block is prefixed by its digit count plus 100, so a 308-digit result is
                // written as 408 followed by its digits.
                stringBuilder.Append((resultHex.Length + 100) + resultHex);

                pos += length;
                len -= length;
            }
            return stringBuilder.ToString();
        }

        private static BigInteger RsaEncrypt(byte[] data, BigInteger publicExp, BigInteger publicModules)
        {
            var stringBuilder = new StringBuilder("1");
            foreach (var item in data)
            {
                // Pads each byte to exactly three digits, so byte 65 becomes 065; the leading 1
                // stops zeros at the front from being lost when the string is parsed.
                var sItem = "000" + item.ToString();
                stringBuilder.Append(sItem.Substring(sItem.Length - 3));
            }
            return BigInteger.ModPow(BigInteger.Parse(stringBuilder.ToString()), publicExp, publicModules);
        }
    }
}

/*
 * Converts between strings or bytes and Base64 text, treating text as UTF-8 and rewriting the
 * URL-safe alphabet to the standard one before decoding. The class is exported to the DryIoc
 * container as IBase64Converter, keeping any export already registered.
 */
using System;
using System.Text;
using DryIocAttributes;

namespace Dalrotia.Common.Utils
{
    public interface IBase64Converter
    {
        byte[] BytesFromBase64(string base64String);

        byte[] BytesFromBase64Url(string base64UrlString);

        string FromBase64(string base64String);

        string FromBase64Url(string base64UrlString);

        string ToBase64(string str);
    }

    [ExportEx(typeof(IBase64Converter), IfAlreadyExported.Keep)]
    public class Base64Converter : IBase64Converter
    {
        public byte[] BytesFromBase64(string base64String)
        {
            return Convert.FromBase64String(base64String);
        }

        public byte[] BytesFromBase64Url(string base64UrlString)
        {
            return BytesFromBase64(ConvertBase64UrlToBase64(base64UrlString));
        }

        public string FromBase64(string base64String)
        {
            // Decodes the Base64 to bytes first, then reads those bytes as UTF-8 text.
            return Encoding.UTF8.GetString(BytesFromBase64(base64String));
        }

        public string FromBase64Url(string base64UrlString)
        {
            return FromBase64(ConvertBase64UrlToBase64(base64UrlString));
        }

        public string ToBase64(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Swaps '-' and '_' back to '+' and '/' and restores the '=' padding that URL-safe Base64
        /// drops. For example, a 6-character input has remainder 2, so two '=' are added to reach
        /// 8; a length divisible by 4 gets none.
        /// </summary>
        private static string ConvertBase64UrlToBase64(string base64UrlString)
        {
            var base64String = base64UrlString.Replace('-', '+').Replace('_', '/');
            var modulo = base64UrlString.Length % 4;
            var paddingNeeded = modulo == 0 ? 0 : 4 - modulo;
            return base64String.PadRight(base64UrlString.Length + paddingNeeded, '=');
        }
    }
}

/*
 * Splits a dot-separated token into three parts and base64-decodes the first two after restoring
 * '=' padding. The first part is kept as a header string, and the second is JSON-deserialized into
 * the caller's payload type. The third part is checked for presence but never read. Wrong part
 * counts, null payloads and FormatException or SerializationException from the JSON step all
 * surface as the same ArgumentException.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Common.Guards;
using Dalrotia.Common.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims
{
    [ExportEx(typeof(IJsonWebTokenDeserializer))]
    internal class JsonWebTokenDeserializer : IJsonWebTokenDeserializer
    {
        private readonly IJsonConverter _jsonConverter;
        private readonly IBase64Converter _base64Converter;

        public JsonWebTokenDeserializer(
            IJsonConverter jsonConverter,
            IBase64Converter base64Converter)
        {
            _jsonConverter = jsonConverter;
            _base64Converter = base64Converter;
        }

        /// <summary>
        /// A property rather than a field, so each throw gets a new exception instance with its own
        /// stack trace.
        /// </summary>
        private static Exception InvalidTokenException => new ArgumentException("The provided data is not a json web token.");

        public JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded)
            where TPayload : class
        {
            Guard.NotNull(jwtEncoded, nameof(jwtEncoded));

            string[] tokenParts = jwtEncoded.Split('.');

            // Exactly three dot-separated parts are required, so "a.b" and "a.b.c.d" are both
            // rejected.
            if (tokenParts.Length != 3)
            {
                throw InvalidTokenException;
            }

            string header = DecodeTokenData(tokenParts[0]);
            TPayload payload = DeserializeInternal<TPayload>(DecodeTokenData(tokenParts[1]));
            return new JsonWebToken<TPayload>(header, payload);
        }

        private string DecodeTokenData(string tokenData)
        {
            // The parts arrive with trailing '=' removed, and padding restores a length divisible
            // by four. For example, length 10 gives remainder 2 and difference 2, so two '=' are
            // appended to reach 12, while length 8 gets none.
            int remainder = tokenData.Length % 4;
            int difference = remainder == 0 ? 0 : 4 - remainder;
            string paddedDataWithEquals = tokenData.PadRight(tokenData.Length + difference, '=');
            return _base64Converter.FromBase64(paddedDataWithEquals);
        }

        private TPayload DeserializeInternal<TPayload>(string data)
            where TPayload : class
        {
            try
            {
                TPayload result = _jsonConverter.Deserialize<TPayload>(data);

                // A converter that returns null is treated as an invalid token rather than handing
                // null to the caller.
                if (result == null)
                {
                    throw InvalidTokenException;
                }

                return result;
            }
            catch (FormatException)
            {
                throw InvalidTokenException;
            }
            catch (SerializationException)
            {
                throw InvalidTokenException;
            }
        }
    }
}

/*
 * Turns an encoded token into a JsonWebToken. The parser splits the token into a GeneralJws, and
 * the verifier checks it unless the policy turns signature checks off. Then the first signature's
 * protected header and the payload are base64url-decoded. The header is returned as decoded JSON
 * text, while the payload is JSON-deserialized into the caller's type. Payload conversion errors
 * surface as the parser's ArgumentException.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Common.Utils;
using Dalrotia.Common.Utils.Serialization;
using DryIocAttributes;
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Common.JWT
{
  /// <summary>
  /// Registered through DryIoc attributes as the IJsonWebTokenHandler export, replacing an export
  /// already present for that interface.
  /// </summary>
  [ExportEx(typeof(IJsonWebTokenHandler), IfAlreadyExported.Replace)]
  public class JsonWebTokenHandler : IJsonWebTokenHandler
  {
    private readonly IJsonConverter _jsonConverter;
    private readonly IBase64Converter _base64Converter;
    private readonly IJwtParser _jwtParser;
    private readonly IJwtSignatureVerifier _jwsVerifier;

    public JsonWebTokenHandler(IJsonConverter jsonConverter,
      IBase64Converter base64Converter,
      IJwtParser jwtParser,
      IJwtSignatureVerifier jwsVerifier)
    {
      _jsonConverter = jsonConverter;
      _base64Converter = base64Converter;
      _jwtParser = jwtParser;
      _jwsVerifier = jwsVerifier;
    }

    /// <summary>
    /// Deserializes a jwtEncoded string into an instance of type TPayload.
    /// Verifies the signature on the token.
    /// </summary>
    public JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded)
        where TPayload : class
    {
      // Default is a fresh policy with ValidateSignature set to true, so this overload always
      // verifies the signature.
      return Deserialize<TPayload>(jwtEncoded, ValidationPolicy.Default);
    }

    /// <summary>
    /// Deserializes a jwtEncoded string into an instance of type TPayload.
    /// Optionally validates the signature on the token; any failure throws exceptions.
    /// </summary>
    public JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded, ValidationPolicy policy)
        where TPayload : class
    {
      Guard.NotNull(jwtEncoded, nameof(jwtEncoded));
      Guard.NotNull(policy, nameof(policy));

      var jws = _jwtParser.Parse(jwtEncoded);

      // Verification runs before any decoding, so a rejected signature throws before the payload
      // is read.
      if (policy.ValidateSignature)
      {
        _jwsVerifier.VerifyJws(jws);
      }

      // Only the first signature's header is used; a compact token always has exactly one.
      string header = DecodeTokenData(jws.Signatures[0].Protected);
      TPayload payload = DeserializeInternal<TPayload>(DecodeTokenData(jws.Payload));

      return new JsonWebToken<TPayload>(header, payload);
    }

    private string DecodeTokenData(string tokenData)
    {
      return _base64Converter.FromBase64Url(tokenData);
    }

    private TPayload DeserializeInternal<TPayload>(string data)
        where TPayload : class
    {
      try
      {
        TPayload payload = _jsonConverter.Deserialize<TPayload>(data);

        // A null result counts as invalid, so Payload is never null in a returned token.
        if (payload == null)
        {
          throw JwtParser.InvalidTokenException;
        }

        return payload;
      }
      catch (FormatException)
      {
        // Only format and serialization errors are mapped here; other exception types from the
        // converter propagate unchanged.
        throw JwtParser.InvalidTokenException;
      }
      catch (SerializationException)
      {
        throw JwtParser.InvalidTokenException;
      }
    }
  }
}

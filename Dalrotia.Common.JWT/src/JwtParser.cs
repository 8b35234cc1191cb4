/*
 * Turns an encoded token into a GeneralJws without decoding or verifying anything. A string
 * starting with a brace is read as JSON general serialization; anything else is read as the
 * dot-separated compact form. Both paths leave the header, payload and signature as base64url
 * text. Both report malformed input with the shared InvalidTokenException.
 */
using Dalrotia.Common.Utils.Serialization;
using DryIocAttributes;
using Newtonsoft.Json;
using System;

namespace Dalrotia.Common.JWT
{
  [ExportEx(typeof(IJwtParser), IfAlreadyExported.Replace)]
  public class JwtParser : IJwtParser
  {
    private readonly IJsonConverter _jsonConverter;

    /// <summary>
    /// Builds a new ArgumentException on every access, so each throw gets its own instance; the
    /// handler also throws it for payload errors.
    /// </summary>
    internal static Exception InvalidTokenException => new ArgumentException("The provided data is not a json web token.");

    public JwtParser(IJsonConverter jsonConverter)
    {
      _jsonConverter = jsonConverter;
    }

    public GeneralJws Parse(string jwtEncoded)
    {
      // No whitespace is trimmed, so JSON with a leading space takes the compact path and is split
      // on dots.
      return jwtEncoded.StartsWith("{")
          ? ParseJwsGeneral(jwtEncoded) : ParseJwsCompact(jwtEncoded);
    }

    private GeneralJws ParseJwsGeneral(string jwsEncoded)
    {
      try
      {
        var jws = _jsonConverter.Deserialize<GeneralJws>(jwsEncoded);
        if (jws?.Payload == null)
        {
          throw InvalidTokenException;
        }

        // Only the first signature entry is checked; any further entries are kept but not
        // validated.
        if (jws.Signatures?[0]?.Protected == null)
        {
          throw InvalidTokenException;
        }

        if (jws.Signatures?[0]?.SignatureData == null)
        {
          throw InvalidTokenException;
        }

        return jws;
      }
      catch (JsonReaderException)
      {
        throw InvalidTokenException;
      }
      catch (JsonSerializationException)
      {
        throw InvalidTokenException;
      }
    }

    private GeneralJws ParseJwsCompact(string jwsEncoded)
    {
      string[] parts = jwsEncoded.Split('.');
      // For example, "a.b.c" yields header a, payload b and signature c, while "a.b" or "a.b.c.d"
      // throws.
      if (parts.Length != 3)
      {
        throw InvalidTokenException;
      }

      // Split the parts
      string protectedHeader = parts[0];
      string encPayload = parts[1];
      string encSignature = parts[2];

      return new GeneralJws
      {
        Payload = encPayload,
        Signatures = new Signature[]
        {
          new Signature
          {
            Protected = protectedHeader,
            SignatureData = encSignature
          }
        }
      };
    }
  }
}

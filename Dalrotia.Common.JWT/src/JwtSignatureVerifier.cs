/*
 * Checks an RS256-signed JWS against trust data pinned in an embedded JSON resource. The protected
 * header is decoded first and must name RS256 with exact casing. Trust is first sought by matching
 * the leaf certificate's thumbprint to a pinned one. If that throws for any reason, an optional
 * timestamp is verified and a full chain is built. The chain must end in the leaf's pinned common
 * name and must carry only pinned intermediate public keys. The trusted leaf's RSA key then
 * verifies a SHA-256 signature over the encoded header and payload joined by a dot.
 */
using Dalrotia.Common.Crypto;
using Dalrotia.Common.Utils;
using Dalrotia.Common.Utils.Serialization;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;

namespace Dalrotia.Common.JWT
{
  [ExportEx(typeof(IJwtSignatureVerifier), IfAlreadyExported.Replace)]
  public class JwtSignatureVerifier : IJwtSignatureVerifier
  {
    /// <summary>
    /// Name of the embedded resource that LoadTrustedCerts reads and deserializes into
    /// TrustedCerts.
    /// </summary>
    private const string TrustedCertificateResource = "Dalrotia.Common.JWT.pins.json";

    /// <summary>
    /// Each property creates a new exception on every access, so thrown instances are never shared.
    /// </summary>
    private static Exception TimeStampException => new AuthenticationException("The provided signature failed timestamp verification.");
    private static Exception MissingCertChainException => new MissingFieldException("The provided data is missing the X509 certificate chain.");
    private static Exception InvalidCertChainException => new AuthenticationException("The provided certificate chain is invalid.");
    private static Exception SelfSignedCertException => new AuthenticationException("Self-signed certificates are not accepted.");
    private static Exception TrustCheckException => new AuthenticationException("The provided certificate is not trusted.");
    private static Exception ValidationException => new AuthenticationException("The provided data failed validation.");

    private readonly IBase64Converter _base64Converter;
    private readonly IJsonConverter _jsonConverter;
    private readonly ICryptoFactory _cryptoFactory;

    public JwtSignatureVerifier(IBase64Converter base64Converter,
        IJsonConverter jsonConverter,
        ICryptoFactory cryptoFactory)
    {
      _base64Converter = base64Converter;
      _jsonConverter = jsonConverter;
      _cryptoFactory = cryptoFactory;
    }

    /// <summary>
    /// Verifies the signature on a jwt string.
    /// </summary>
    public void VerifyJws(GeneralJws jws)
    {
      string encPayload, protectedHeader, encSignature;
      ProtectedHeader jwsHeader;
      TrustedCerts trustedCerts;

      try
      {
        encPayload = jws.Payload;
        protectedHeader = jws.Signatures[0].Protected;
        encSignature = jws.Signatures[0].SignatureData;

        var decodedHeader = _base64Converter.FromBase64Url(protectedHeader);
        jwsHeader = _jsonConverter.Deserialize<ProtectedHeader>(decodedHeader);
      }
      catch (NullReferenceException)
      {
        throw new ArgumentNullException();
      }
      catch (IndexOutOfRangeException)
      {
        throw new ArgumentException();
      }

      // The comparison is ordinal, so "rs256" is rejected. A missing alg also fails, because
      // comparing null with a non-null string is nonzero.
      if (String.Compare(jwsHeader.Algorithm, "RS256", StringComparison.Ordinal) != 0)
      {
        throw new NotSupportedException($"{jwsHeader.Algorithm} not supported, only RS256");
      }

      // load the hard coded trusted certificates
      trustedCerts = LoadTrustedCerts();

      // first try pinned leaf verification
      // if it fails, fallback to full chain verification
      IX509Certificate leafCert;
      // Any exception from the pinned check leads to the fallback, including a missing chain or a
      // bad base64 certificate.
      try
      {
        leafCert = VerifyPinnedLeafCertificate(jwsHeader.X509CertificateChain, trustedCerts);
      }
      catch (Exception)
      {
        // extremely unlikely the leaf hash changed, the fallback to full chain verification
        // this also has a bonus: if signature time stamps are checked, we do not fail verification
        // when certificate is expired, but timestamp is valid
      
        DateTime? signTime = null;
        // The timestamp is optional; without it, signTime stays null and the chain is built with a
        // null time.
        var timestamp = jws.Signatures[0].Header?.EncodedTimeStamp;
        if (!string.IsNullOrEmpty(timestamp))
        {
          // try to convert the timestamp (could fail if timestamp is not base64 encoded)
          try
          {
            var encodedTimestamp = _base64Converter.BytesFromBase64Url(timestamp);
            // Verify receives the UTF-8 bytes of the base64url signature text, not the decoded
            // signature, and may set signTime through the ref argument.
            if (!_cryptoFactory.CreateCryptTimeStamp().Verify(Encoding.UTF8.GetBytes(encSignature), encodedTimestamp, ref signTime))
            {
              throw TimeStampException;
            }
          }
          catch (FormatException)
          {
            // Only FormatException is converted here; other exceptions from decoding or Verify
            // propagate.
            throw TimeStampException;
          }
        }
        leafCert = VerifyCertChain(jwsHeader.X509CertificateChain, signTime, trustedCerts);
      }

      // The signing input uses the header and payload exactly as they were encoded, joined by a
      // dot, as JWS defines it.
      GetDataSignatureByteArrays(protectedHeader, encPayload, encSignature, out var dataBytes, out var sigBytes);

      var rsa = _cryptoFactory.CreateRSAHandler(leafCert);
      if (!rsa.VerifyData(dataBytes, CryptoConfig.MapNameToOID("SHA256"), sigBytes))
      {
        throw ValidationException;
      }
    }

    internal IX509Certificate VerifyCertChain(string[] encodedCerts, DateTime? signTime, TrustedCerts trustedCerts = null)
    {
      // A null or empty x5c array is rejected before any certificate is decoded.
      if (encodedCerts == null || (encodedCerts.Length == 0))
      {
        throw MissingCertChainException;
      }

      // The leaf cert is the first cert in the chain
      var leafCertBytes = Convert.FromBase64String(encodedCerts[0]);
      var leafCert = _cryptoFactory.CreateX509Certificate(leafCertBytes);

      var cryptoChain = _cryptoFactory.CreateX509Chain(true);

      // Build and Validate the leaf cert
      if (!cryptoChain.Build(leafCert, signTime))
      {
        throw InvalidCertChainException;
      }

      // The built chain must be longer than the supplied list. For example, two supplied
      // certificates that build into leaf, intermediate and root pass, but a chain of two is
      // rejected.
      if (encodedCerts.Length >= cryptoChain.ChainCertificates.Count)
      {
        throw SelfSignedCertException;
      }

      // When no trust data is passed, it is reloaded from the embedded resource.
      if (trustedCerts == null)
      {
        trustedCerts = LoadTrustedCerts();
      }

      // verify against our trusted leaf cert
      if (!Array.Exists(trustedCerts.CommonNames, cn => cn == leafCert.CommonName))
      {
        throw TrustCheckException;
      }

      var publicKeyList = new List<string>();

      // ignore the leaf cert in the chain
      for (var i = 1; i < cryptoChain.ChainCertificates.Count - 1; ++i)
      {
        publicKeyList.Add(cryptoChain.ChainCertificates[i].PublicKey);
      }

      foreach (var publicKey in publicKeyList)
      {
        // Every intermediate key must be pinned; a single unknown key fails the whole chain.
        if (!Array.Exists(trustedCerts.PublicKeys, pk => pk == publicKey))
        {
          throw TrustCheckException;
        }
      }

      // Returns the verified leaf cert
      return leafCert;
    }

    /// <summary>
    /// Checks only the first certificate's thumbprint, with no chain building or validity-time
    /// check.
    /// </summary>
    internal IX509Certificate VerifyPinnedLeafCertificate(string[] encodedCerts, TrustedCerts trustedCerts)
    {
      if (encodedCerts == null || (encodedCerts.Length == 0))
      {
        throw MissingCertChainException;
      }

      var leafCertBytes = Convert.FromBase64String(encodedCerts[0]);
      var leafCert = _cryptoFactory.CreateX509Certificate(leafCertBytes);

      if (!IsTrustedLeafCert(leafCert, trustedCerts))
      {
        throw TrustCheckException;
      }

      return leafCert;
    }

    internal bool IsTrustedLeafCert(IX509Certificate leafCert, TrustedCerts trustedCerts)
    {
      // Missing trust data or a missing thumbprint list means no thumbprint can match, so the
      // result is false.
      var leafThumbprints = trustedCerts?.LeafThumbprints ?? Array.Empty<string>();
      var leafThumbprint = NormalizeThumbprint(leafCert?.Certificate?.Thumbprint);

      return Array.Exists(leafThumbprints, thumbprint => NormalizeThumbprint(thumbprint) == leafThumbprint);
    }

    internal string NormalizeThumbprint(string thumbprint)
    {
      // Makes comparison ignore separators and case; for example, "ab:cd ef" becomes "ABCDEF".
      return (thumbprint ?? string.Empty)
        .Replace(" ", string.Empty)
        .Replace(":", string.Empty)
        .ToUpperInvariant();
    }

    internal void GetDataSignatureByteArrays(string protectedHeader, string encPayload, string encSignature, out byte[] dataBytes, out byte[] sigBytes)
    {
      // For example, header "h" and payload "p" give the UTF-8 bytes of "h.p"; the signature is
      // decoded from base64url into raw bytes.
      dataBytes = Encoding.UTF8.GetBytes(protectedHeader + "." + encPayload);
      sigBytes = _base64Converter.BytesFromBase64Url(encSignature);
    }

    internal TrustedCerts LoadTrustedCerts()
    {
      // The resource is read from this assembly on every call, with no caching between
      // verifications.
      var assembly = Assembly.GetExecutingAssembly();
      using var stream = assembly.GetManifestResourceStream(TrustedCertificateResource);
      using var reader = new StreamReader(stream);
      var content = reader.ReadToEnd();
      return _jsonConverter.Deserialize<TrustedCerts>(content);
    }
  }
}

/*
 * Contract for checking a parsed JWS; failures are reported by throwing.
 */
namespace Dalrotia.Common.JWT
{
  public interface IJwtSignatureVerifier
  {
    void VerifyJws(GeneralJws jws);
  }
}

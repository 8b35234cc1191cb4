/*
 * Contract for turning an encoded token into header text and a typed payload, optionally under a
 * validation policy.
 */
namespace Dalrotia.Common.JWT
{
  // interface for JWT handler
  public interface IJsonWebTokenHandler
  {
    JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded) where TPayload : class;
    JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded, ValidationPolicy policy) where TPayload : class;
  }
}

/*
 * Contract for turning an encoded token into the general JWS structure.
 */
namespace Dalrotia.Common.JWT
{
  public interface IJwtParser
  {
    GeneralJws Parse(string jwtEncoded);
  }
}

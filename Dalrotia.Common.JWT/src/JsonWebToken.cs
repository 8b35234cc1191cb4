/*
 * Immutable result that pairs the decoded header text with the deserialized payload.
 */
namespace Dalrotia.Common.JWT
{
  public class JsonWebToken<T>
  {
    public JsonWebToken(string header, T payload)
    {
      Header = header;
      Payload = payload;
    }

    public string Header { get; }

    public T Payload { get; }
  }
}

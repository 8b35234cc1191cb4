/*
 * Pairs a token's decoded header text with its payload deserialized as T; JsonWebTokenDeserializer
 * builds it.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims
{
    internal class JsonWebToken<T>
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

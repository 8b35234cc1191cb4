// Replaces Dalrotia.Acp.Messages.Response of the maker's Dalrotia.Acp library: the answer to an ACP request, matched by Id.
using System.Net;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Acp.Messages
{
    public class Response : Message
    {
        public Response()
        {
            Type = MessageType.Response;
        }

        public Response(Message message) : base(message)
        {
            Type = MessageType.Response;
        }

        public static Response Create(string id, HttpStatusCode statusCode)
        {
            return Create(id, statusCode, null);
        }

        public static Response Create(string id, HttpStatusCode statusCode, object payload)
        {
            return new Response
            {
                Id = id,
                StatusCode = statusCode,
                PayloadObject = payload
            };
        }

        /// <summary>A single resource is sent as a JSON:API document with the resource under "data".</summary>
        public static Response<T> Create<T>(string id, HttpStatusCode statusCode, Resource<T> resource)
        {
            return new Response<T>
            {
                Id = id,
                StatusCode = statusCode,
                PayloadObject = new SingleResourceDocument<T> { Data = resource }
            };
        }

        public static CollectionResponse<T> CreateCollection<T>(string id, HttpStatusCode statusCode, CollectionResourceDocument<T> document)
        {
            return new CollectionResponse<T>
            {
                Id = id,
                StatusCode = statusCode,
                PayloadObject = document
            };
        }
    }
}

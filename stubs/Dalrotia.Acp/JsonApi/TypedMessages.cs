// Replaces Request<T>, Response<T>, CollectionResponse<T> and Notification<T> of the maker's Dalrotia.Acp library: ACP messages whose payload is a JSON:API document.
using System.Net;

namespace Dalrotia.Acp.Messages.JsonApi
{
    /// <summary>A request whose payload is read as a single-resource document.</summary>
    public class Request<T> : Request
    {
        public Request()
        {
        }

        public Request(Message message) : base(message)
        {
        }

        public new SingleResourceDocument<T> Payload
        {
            get => GetPayload<SingleResourceDocument<T>>();
            set => PayloadObject = value;
        }

        public T PayloadDataAttributes => Payload?.Data == null ? default : Payload.Data.Attributes;

        public static Request<T> ConvertFrom(Request request) => request == null ? null : request as Request<T> ?? new Request<T>(request);
    }

    /// <summary>A response whose payload is read as a single-resource document.</summary>
    public class Response<T> : Response
    {
        public Response()
        {
        }

        public Response(Message message) : base(message)
        {
        }

        public new SingleResourceDocument<T> Payload
        {
            get => GetPayload<SingleResourceDocument<T>>();
            set => PayloadObject = value;
        }

        public static Response<T> ConvertFrom(Response response) => response == null ? null : response as Response<T> ?? new Response<T>(response);
    }

    /// <summary>A response whose payload is read as a collection document.</summary>
    public class CollectionResponse<T> : Response
    {
        public CollectionResponse()
        {
        }

        public CollectionResponse(Message message) : base(message)
        {
        }

        public new CollectionResourceDocument<T> Payload
        {
            get => GetPayload<CollectionResourceDocument<T>>();
            set => PayloadObject = value;
        }

        public static CollectionResponse<T> ConvertFrom(Response response) => response == null ? null : response as CollectionResponse<T> ?? new CollectionResponse<T>(response);
    }

    /// <summary>A notification whose payload is read as a single-resource document.</summary>
    public class Notification<T> : Notification
    {
        public Notification()
        {
        }

        public Notification(Message message) : base(message)
        {
        }

        public new SingleResourceDocument<T> Payload
        {
            get => GetPayload<SingleResourceDocument<T>>();
            set => PayloadObject = value;
        }

        public static Notification<T> ConvertFrom(Notification notification) => notification == null ? null : notification as Notification<T> ?? new Notification<T>(notification);
    }
}

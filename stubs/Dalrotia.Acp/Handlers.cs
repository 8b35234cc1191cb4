// Replaces the handler delegates of the maker's Dalrotia.Acp library (requests, responses, notifications).
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Acp
{
    public delegate void RequestHandler(Request request);

    public delegate void RequestHandler<T>(Request<T> request);

    public delegate void ResponseHandler(Response response);

    public delegate void ResponseHandler<T>(Response<T> response);

    public delegate void CollectionResponseHandler<T>(CollectionResponse<T> response);

    public delegate void NotificationHandler(Notification notification);

    public delegate void NotificationHandler<T>(Notification<T> notification);
}

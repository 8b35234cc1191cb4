// Replaces Dalrotia.Acp.Messages.JsonApi.ResourceCreateException of the maker's Dalrotia.Acp library: a refused resource, with the status and errors to answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Dalrotia.Acp.Messages.JsonApi
{
    public class ResourceCreateException : Exception
    {
        public ResourceCreateException(HttpStatusCode httpStatusCode, params Error[] errors)
            : base(BuildMessage(httpStatusCode, errors))
        {
            HttpStatusCode = httpStatusCode;
            Errors = errors?.ToList() ?? new List<Error>();
        }

        public HttpStatusCode HttpStatusCode { get; }

        public List<Error> Errors { get; }

        private static string BuildMessage(HttpStatusCode statusCode, Error[] errors)
        {
            var details = errors?.Where(e => e != null).Select(e => string.Join(": ", new[] { e.Title, e.Detail }.Where(s => !string.IsNullOrEmpty(s))));
            var text = details == null ? string.Empty : string.Join("; ", details);
            return string.IsNullOrEmpty(text) ? $"Resource not created ({(int)statusCode})" : text;
        }
    }
}

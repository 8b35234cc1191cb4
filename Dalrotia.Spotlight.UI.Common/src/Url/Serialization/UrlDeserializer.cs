/*
 * Parses a JSON single-resource document. The URL string is taken from the data's attributes
 * through the subclass hook. Only an absolute URI becomes Some.
 */
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Functional;
using Newtonsoft.Json;
using Serilog;
using System;

namespace Dalrotia.Spotlight.UI.Common.Url.Serialization
{
    internal abstract class UrlDeserializer<T> : IUrlDeserializer
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(UrlDeserializer<T>));

        public Maybe<Uri> Deserialize(string serializedUrl)
        {
            // Malformed JSON throws here. BackendUrlService turns that exception into a faulted
            // task.
            var document = JsonConvert.DeserializeObject<SingleResourceDocument<T>>(serializedUrl);

            // A relative string such as "/x", or a null one, fails TryCreate. The document is then
            // logged and None is returned.
            if (Uri.TryCreate(GetUrlFromAttribute(document.Data.Attributes), UriKind.Absolute, out Uri url))
            {
                return Maybe<Uri>.Some(url);
            }

            _logger.Error("Received Url is invalid: {Document}", document);
            return Maybe<Uri>.None;
        }

        protected abstract string GetUrlFromAttribute(T attribute);
    }
}

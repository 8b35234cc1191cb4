using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Web;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    /// <summary>
    /// Reads the resource files of a message version from the service. A message without stored
    /// resources gets content that serves nothing.
    /// </summary>
    internal sealed class ContentStorage : IContentStorage
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ContentStorage>(Component.UI);
        private readonly INcpProductCallback _callback;

        public ContentStorage(INcpProductCallback callback)
        {
            _callback = callback;
        }

        public IWebContent GetContent(string id, int version)
        {
            var response = _callback.SendCommand<IFileStorage>(new GetResourcesMessage { NcpMessageId = id, NcpMessageVersion = version });
            if (!response.Result || response.Payload?.Payload == null)
            {
                _logger.Error("No resources found with ID: {MessageId} | version: {MessageVersion}", id, version);
                return new MessageContent(Enumerable.Empty<(string Name, byte[] Content)>());
            }

            return new MessageContent(response.Payload.Payload);
        }

        /// <summary>
        /// Serves index.html for the root path and every other file by its path without the
        /// leading slash, so "/app.js" is the file "app.js".
        /// </summary>
        private sealed class MessageContent : IWebContent
        {
            private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

            public MessageContent(IEnumerable<(string Name, byte[] Content)> files)
            {
                // A name given twice keeps its first data.
                foreach (var file in files.Where(file => !_files.ContainsKey(file.Name)))
                {
                    _files.Add(file.Name, file.Content);
                }
            }

            public Maybe<byte[]> Get(Uri uri)
            {
                string name = uri.AbsolutePath == "/" ? "index.html" : uri.AbsolutePath.Substring(1);
                return _files.GetValueOrNone(name);
            }
        }
    }
}

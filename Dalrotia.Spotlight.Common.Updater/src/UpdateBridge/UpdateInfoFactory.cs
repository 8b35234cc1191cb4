/*
 * Turns an update bridge response into at most one UpdateInfo. A response carrying an error yields
 * None. Otherwise two builders are tried in order: first a server plus a relative path, then a
 * direct download URL. Each builder is wrapped so that a null result or an exception yields None.
 * The first value produced is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge.Dto;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [ExportEx(typeof(IUpdateInfoFactory))]
    internal sealed class UpdateInfoFactory : IUpdateInfoFactory
    {
        private readonly Func<UpdateBridgeResponse.UpdateBridgeResult, Maybe<UpdateInfo>>[] _factories;

        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateInfoFactory>();

        public UpdateInfoFactory()
        {
            // The order sets the preference: a result that fits both shapes is built from the
            // server fields.
            _factories = new Func<UpdateBridgeResponse.UpdateBridgeResult, Maybe<UpdateInfo>>[]
            {
                CreateFromServer,
                CreateFromDownloadUrl
            };
        }
        
        public Maybe<UpdateInfo> Create(UpdateBridgeResponse response)
        {
            if (HasError(response))
            {
                return Maybe.None;
            }

            var query = from factory in (IEnumerable<Func<UpdateBridgeResponse.UpdateBridgeResult, Maybe<UpdateInfo>>>)_factories
                select CreateSafe(response, factory);

            // If neither builder produces a value, the result is None.
            return query.GetItemsWithValue().FirstOrNone();
        }

        private Maybe<UpdateInfo> CreateSafe(UpdateBridgeResponse response, Func<UpdateBridgeResponse.UpdateBridgeResult, Maybe<UpdateInfo>> factory)
        {
            // Covers both a null response and a response without a result.
            var result = response?.Result;
            if (result == null)
            {
                return Maybe.None;
            }

            try
            {
                return factory(result);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed creating an UpdateInfo using factory");
                return Maybe.None;
            }
        }

        private static Maybe<UpdateInfo> CreateFromServer(UpdateBridgeResponse.UpdateBridgeResult result)
        {
            string ExtractFilePath()
            {
                if (string.IsNullOrWhiteSpace(result.Filename))
                {
                    // A null Filenames array makes FirstOrDefault throw; CreateSafe catches it and
                    // the download-URL builder is tried instead.
                    return result.Filenames.FirstOrDefault();
                }

                return result.Filename;
            }

            string ExtractComponentId()
            {
                if (string.IsNullOrWhiteSpace(result.ComponentId))
                {
                    // A blank component ID becomes empty here, whereas CreateFromDownloadUrl
                    // rejects it.
                    return string.Empty;
                }

                return result.ComponentId;
            }

            var server = result.Server;
            var componentId = ExtractComponentId();
            var relativeFilePath = ExtractFilePath();
            // Only the last path segment is kept as the file name; for example "builds/setup.exe"
            // gives "setup.exe", while the full relative path still goes into the URL.
            var filename = System.IO.Path.GetFileName(relativeFilePath);

            if (string.IsNullOrWhiteSpace(server) || string.IsNullOrWhiteSpace(filename))
            {
                return Maybe.None;
            }

            // Trailing slashes on the server and leading slashes on the path are trimmed and one
            // slash is inserted, so "x/" and "/y" become "x/y". A result that is not an absolute
            // URI throws, and CreateSafe turns that into None.
            var downloadUri = UriCombine(server, relativeFilePath);
            return new UpdateInfo(componentId, filename, downloadUri);
        }

        private static Maybe<UpdateInfo> CreateFromDownloadUrl(UpdateBridgeResponse.UpdateBridgeResult result)
        {
            var componentId = result.ComponentId;
            // A null Filename gives a null file name, which the check below rejects.
            var fileName = System.IO.Path.GetFileName(result.Filename);
            var downloadUrl = result.DownloadUrl;

            if (string.IsNullOrWhiteSpace(componentId) || string.IsNullOrWhiteSpace(fileName) || downloadUrl == null)
            {
                return Maybe.None;
            }

            return new UpdateInfo(componentId, fileName, downloadUrl);
        }

        private static bool HasError(UpdateBridgeResponse response)
        {
            return response?.Error != null;
        }

        private static System.Uri UriCombine(string server, string path)
        {
            server = server.TrimEnd('/');
            path = path.TrimStart('/');
            return new System.Uri(server + "/" + path);
        }
    }
}

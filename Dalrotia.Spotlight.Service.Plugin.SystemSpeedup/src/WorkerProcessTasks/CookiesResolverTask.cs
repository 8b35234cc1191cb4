/*
 * Resolves browser cookies listed in a file as a worker process task. Run checks that the first
 * argument names an existing file and that the second parses as a session id. It then initializes
 * the resolver for that session, deserializes each line of the file with ICookieInfoSerializer,
 * passes each result to the resolver, and disposes the resolver when the lines are done. The lines
 * use the serializer's string form, the same form CookiesScannerTask writes to standard output.
 */
using System;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.SystemSpeedupCookiesResolve)]
    internal class CookiesResolverTask : IWorkerProcessTask
    {
        private readonly IBrowserCookiesResolver _browserCookiesResolver;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly ICookieInfoSerializer _cookieInfoSerializer;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CookiesResolverTask>();

        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }

        public CookiesResolverTask(IBrowserCookiesResolver browserCookiesResolver, IFileSystemBackend fileSystemBackend, ICookieInfoSerializer cookieInfoSerializer)
        {
            _browserCookiesResolver = browserCookiesResolver;
            _fileSystemBackend = fileSystemBackend;
            _cookieInfoSerializer = cookieInfoSerializer;
        }

        /// <summary>
        /// Missing or invalid arguments return InvalidArgs (2), and an exception from
        /// initialization or file reading returns Error (1). Otherwise the result is Ok (0), even
        /// when single items failed.
        /// </summary>
        public int Run(string[] args)
        {
            if (args.Length < 2 || !_fileSystemBackend.FileExists(args[0]) || !int.TryParse(args[1], out int sessionId))
            {
                _logger.Error("No or invalid arguments");

                return (int)ExitCodes.InvalidArgs;
            }

            try
            {
                ResolveFromFile(args[0], sessionId);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Resolve error");

                return (int)ExitCodes.Error;
            }

            return (int)ExitCodes.Ok;
        }

        /// <summary>
        /// Nothing is cancelled here; Run continues until all lines are processed.
        /// </summary>
        public void Cancel()
        {
        }

        private void ResolveFromFile(string fileName, int sessionId)
        {
            _logger.Verbose("Starting revolve from file {FileName} for session {SessionId}", fileName, sessionId);

            _browserCookiesResolver.Initialize(sessionId);

            using (_browserCookiesResolver)
            {
                _fileSystemBackend.ReadAllLines(fileName).ForEach(ResolveItem);
            }

            _logger.Verbose("Resolve finished");
        }

        private void ResolveItem(string itemData)
        {
            // Failures are caught and logged per line, so one bad or unresolvable entry does not
            // stop the remaining lines.
            try
            {
                _browserCookiesResolver.Resolve(_cookieInfoSerializer.FromString(itemData));
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to resolve item");
            }
        }
    }
}

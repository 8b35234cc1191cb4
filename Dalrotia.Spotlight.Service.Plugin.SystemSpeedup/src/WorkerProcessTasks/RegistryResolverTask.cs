/*
 * Applies registry entries listed in a file, one entry per line. Run checks that args[0] names an
 * existing file. ResolveFromFile then brackets the work between the resolver's Initialize and
 * Release, parsing each line into a RegistryIssueStorageItemEntry and resolving it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.RegistryResolver)]
    internal class RegistryResolverTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RegistryResolverTask>();

        private readonly IRegistryResolver _registryResolver;
        private readonly IFileSystemBackend _fileSystemBackend;

        public RegistryResolverTask(IRegistryResolver registryResolver, IFileSystemBackend fileSystemBackend)
        {
            _registryResolver = registryResolver;
            _fileSystemBackend = fileSystemBackend;
        }

        public int Run(string[] args)
        {
            // A missing argument and a path that does not exist both return InvalidArgs before the
            // resolver is touched.
            if (args.Length < 1 || !_fileSystemBackend.FileExists(args[0]))
            {
                _logger.Error("No or invalid arguments");
                return (int) ExitCodes.InvalidArgs;
            }

            try
            {
                // Only failures outside individual lines reach this catch, such as reading the
                // file or initializing the resolver, and they return Error.
                ResolveFromFile(args[0]);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Resolve error");
                return (int) ExitCodes.Error;
            }

            return (int) ExitCodes.Ok;
        }

        public void Cancel()
        {
        }

        private void ResolveFromFile(string fileName)
        {
            _logger.Verbose("Starting revolve from file {FileName}", fileName);
            _registryResolver.Initialize();

            // Release runs in finally, so it follows Initialize even when reading the file throws.
            try
            {
                _fileSystemBackend.ReadAllLines(fileName).ForEach(ResolveItem);
            }
            finally
            {
                _registryResolver.Release();
            }

            _logger.Verbose("Resolve finished");
        }

        private void ResolveItem(string itemData)
        {
            // A parse or resolve failure is logged for its line and swallowed. One bad line does
            // not stop the rest, and Run still returns Ok.
            try
            {
                _registryResolver.Resolve(RegistryIssueStorageItemEntry.Parse(itemData));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to resolve item");
            }
        }

        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }
    }
}

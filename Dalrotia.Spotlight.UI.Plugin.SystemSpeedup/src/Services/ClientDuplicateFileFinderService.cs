/*
 * Client-side proxy for the duplicate file finder host service. Each method sends its own name as
 * the command, with an argument object when it has one, and returns the typed response. Starting a
 * scan returns only a DefaultResponse; the duplicates are fetched separately with
 * GetDuplicateFiles, and settings travel as a LoadSettings/SaveSettings pair.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Services
{
    [ExportEx(typeof(IDuplicateFileFinderServiceClient), IfAlreadyExported.AppendNotKeyed)]
    public class ClientDuplicateFileFinderService
        : ClientBaseService, IDuplicateFileFinderServiceClient
    {
        public ClientDuplicateFileFinderService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IDuplicateFileFinderServiceHost);

        /// <summary>
        /// Declared as part of the client interface with the progress argument type; no code in
        /// this class raises it.
        /// </summary>
        public event EventHandler<DuplicateFileFinderProgressResponseArgs> ProgressChanged;

        public DefaultResponse StartScan(DuplicateFileFinderStartScanArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(StartScan));

        /// <summary>
        /// Commands without a payload use the name-only SendCommand overload.
        /// </summary>
        public DefaultResponse StartClean() =>
            SendCommand<DefaultResponse>(nameof(StartClean));

        public DefaultResponse Cancel() =>
            SendCommand<DefaultResponse>(nameof(Cancel));

        /// <summary>
        /// The only call here that returns the duplicate list; StartScan and StartClean return a
        /// plain DefaultResponse.
        /// </summary>
        public GetDuplicateFilesResponse GetDuplicateFiles() =>
            SendCommand<GetDuplicateFilesResponse>(nameof(GetDuplicateFiles));

        public DefaultResponse SelectFile(DuplicateFileFinderSelectArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(SelectFile));

        /// <summary>
        /// Unlike the master services' GetStatus, this returns a DefaultResponse with no statistics
        /// type.
        /// </summary>
        public DefaultResponse GetStatus() =>
            SendCommand<DefaultResponse>(nameof(GetStatus));

        /// <summary>
        /// Loading returns a dedicated settings response, while SaveSettings takes a separate
        /// arguments type and returns only DefaultResponse.
        /// </summary>
        public DuplicateFileFinderSettingsResponse LoadSettings() =>
            SendCommand<DuplicateFileFinderSettingsResponse>(nameof(LoadSettings));

        public DefaultResponse SaveSettings(DuplicateFileFinderSettingsArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(SaveSettings));
    }
}

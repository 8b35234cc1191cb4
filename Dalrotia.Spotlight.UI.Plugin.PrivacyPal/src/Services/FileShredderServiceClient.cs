using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Services
{
    /// <summary>
    /// Client side of the shredder host service. Operation names are passed to SendCommand as plain
    /// strings, so renaming an operation on the host type is not caught at compile time.
    /// </summary>
    [ExportEx(typeof(IFileShredderServiceClient))]
    public class FileShredderServiceClient : ClientBaseService, IFileShredderServiceClient
    {
        /// <summary>
        /// The client-side request implementation for the file shredding service.
        /// </summary>
        /// <param name="communicationService">The communication service instance used for sending the request.</param>
        public FileShredderServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Event handling data about the progress of the deletion started by Shred method.
        /// </summary>
        public event ProgressEventHandler ShredProgress;

        /// <summary>
        /// Event indicating the deletion started by Shred method has finished.
        /// </summary>
        public event FinishedEventHandler ShredFinished;

        /// <inheritdoc />
        protected override Type HostServiceType => typeof(IFileShredderServiceHost);

        /// <summary>
        /// Cancels the currently running shred operation if any.
        /// </summary>
        public DefaultResponse Cancel()
        {
            return SendCommand<DefaultResponse>("Cancel");
        }

        /// <summary>
        /// Start shredding of a given files. The files will be permanently deleted.
        /// Subscribe to <see cref="ShredProgress"/> event to get the status of the deletion.
        /// Subscribe to <see cref="ShredFinished"/> event to get the notification if the deletion has finished.
        /// </summary>
        /// <param name="args">Arguments containing the files and configuration for shredding</param>
        /// <returns>Returns status about the start. When the deletion operation will be finished
        /// it will trigger the <see cref="ShredFinished"/> event.</returns>
        public DefaultResponse Shred(FileShredderArgs args)
        {
            // FileNames in args may be null, since the caller builds it from a list that can
            // already be cleared.
            return SendCommand<DefaultResponse>(args, "Shred");
        }
    }
}

/*
 * Event payload for a finished product update: the product's string ID, whether it succeeded, and
 * whether a restart is required.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public class UpdateFinishedEventArgs : EventArgs
    {
        public UpdateFinishedEventArgs(string productId, bool succeeded, bool restartRequired)
        {
            ProductId = productId;
            Succeeded = succeeded;
            RestartRequired = restartRequired;
        }

        public string ProductId { get; }

        public bool Succeeded { get; }

        public bool RestartRequired { get; }
    }
}

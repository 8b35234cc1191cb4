/*
 * Event payload carrying the string ID of a product whose update could not be started.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public sealed class UpdateFailedEventArgs : EventArgs
    {
        public UpdateFailedEventArgs(string productId)
        {
            ProductId = productId;
        }

        public string ProductId { get; }
    }
}

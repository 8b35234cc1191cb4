/*
 * Event arguments that carry one RegistryScannerItem to OnItemFound subscribers.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public class RegistryScannerItemFoundEventArgs : EventArgs
    {
        public RegistryScannerItemFoundEventArgs(RegistryScannerItem item)
        {
            Item = item;
        }

        public RegistryScannerItem Item { get; }
    }
}

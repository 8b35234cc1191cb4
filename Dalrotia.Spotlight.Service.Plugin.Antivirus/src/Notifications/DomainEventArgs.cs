/*
 * Carries one domain string with domain events; the implicit conversion lets a plain string be
 * passed wherever these args are expected.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    internal sealed class DomainEventArgs : EventArgs
    {
        public DomainEventArgs(string domain)
        {
            Domain = domain;
        }

        public string Domain { get; }

        public static implicit operator DomainEventArgs(string domain)
        {
            return new DomainEventArgs(domain);
        }
    }
}

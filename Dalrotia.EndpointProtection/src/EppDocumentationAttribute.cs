/*
 * Attribute holding one Documentation string, set as a named argument and allowed only on methods,
 * properties, events and interfaces.
 */
using System;

namespace Dalrotia.EndpointProtection
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Interface)]
    class EppDocumentationAttribute : Attribute
    {
        public string Documentation { get; set; }

        public EppDocumentationAttribute()
        {
        }
    }
}

/*
 * Passes its settings on to AssemblyLoadVerifier but overrides the assembly-load handler with an
 * empty body, so no per-assembly check runs from that handler.
 */
using Dalrotia.Spotlight.Common.Utils;
using System;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{    
    internal sealed class NoRuntimeLoadCheckAssemblyVerifier : AssemblyLoadVerifier
    {
        public NoRuntimeLoadCheckAssemblyVerifier(AppDomain domain, string eventLogSourceName, string[] validCommonNames) : base(domain, eventLogSourceName, validCommonNames) { }
        protected override void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
        }
    }
}

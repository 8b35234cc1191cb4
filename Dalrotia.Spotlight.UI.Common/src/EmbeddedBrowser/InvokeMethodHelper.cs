using System;
using System.Reflection;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    /// <summary>
    /// Calls a script function handed to the host object (a COM dispatch object) through its
    /// default member; a failure comes back as the TargetInvocationException of the call.
    /// </summary>
    [ExportEx(typeof(IInvokeMethodHelper))]
    internal sealed class InvokeMethodHelper : IInvokeMethodHelper
    {
        public void InvokeMethod(object target, params object[] args)
        {
            target.GetType().InvokeMember(string.Empty, BindingFlags.InvokeMethod, null, target, args);
        }
    }
}

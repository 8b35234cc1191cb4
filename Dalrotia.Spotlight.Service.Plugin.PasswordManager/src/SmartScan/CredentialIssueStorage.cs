using System.Collections.Generic;

using Dalrotia.Spotlight.Common.Interface.Issues.Details;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.SmartScan
{
    /// <summary>
    /// Shared list of credential findings; the scanner fills it and the resolver reports it, so
    /// both must resolve the same container instance.
    /// </summary>
    [ExportEx( typeof( CredentialIssueStorage ) )]
    public class CredentialIssueStorage : List< PasswordManagerCredentialIssueDetail >
    {
    }
}

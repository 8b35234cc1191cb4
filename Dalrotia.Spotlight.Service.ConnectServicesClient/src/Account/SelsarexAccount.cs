/*
 * Exposes the account GUID through the core account interface by asking the GUID provider on every
 * read. Nothing is cached, so each read reflects the token held at that moment.
 */
using System;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Service.Core.Account;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Account
{
    [ExportEx(typeof(ISelsarexAccount))]
    public class SelsarexAccount : ISelsarexAccount
    {
        private readonly IAccountGuidProvider _accountGuidProvider;

        public string Guid
        {
            get { return _accountGuidProvider.GetAccountGuid(); }
        }

        public SelsarexAccount(IAccountGuidProvider accountGuidProvider)
        {
            _accountGuidProvider = accountGuidProvider;
        }
    }
}

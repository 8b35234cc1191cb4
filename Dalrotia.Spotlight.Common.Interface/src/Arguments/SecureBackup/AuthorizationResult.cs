/*
 * Account name and result text, carried by backup profiles and backup content listing requests.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class AuthorizationResult
    {
        public string AccountName { get; set; }
        public string Result { get; set; }
    }
}

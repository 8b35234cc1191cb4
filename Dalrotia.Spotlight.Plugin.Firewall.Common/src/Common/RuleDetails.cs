/*
 * Immutable description of the app and connection behind a rule: file version data, signature
 * state, certificate, command line, parent process and remote endpoint. Each value is kept as the
 * constructor received it and is exposed read-only.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public class RuleDetails
    {
        /// <summary>
        /// Thirteen of the fourteen parameters are strings, so the compiler cannot catch two
        /// swapped arguments; callers must keep this exact order.
        /// </summary>
        public RuleDetails(string eventTime, string appName, string appProductName, string appCompany, string appVersion, string appProductVersion,
            string appPath, string lastModified, SignatureState signatureState, string certificateSubject, string commandLine,
            string parentProcess, string remoteDomainName, string remotePort)
        {
            EventTime = eventTime;
            AppName = appName;
            AppProductName = appProductName;
            AppCompany = appCompany;
            AppVersion = appVersion;
            AppProductVersion = appProductVersion;
            AppPath = appPath;
            LastModified = lastModified;
            SignatureState = signatureState;
            CertificateSubject = certificateSubject;
            CommandLine = commandLine;
            ParentProcess = parentProcess;
            RemoteDomainName = remoteDomainName;
            RemotePort = remotePort;
        }

        /// <summary>
        /// Times, versions and the remote port are plain strings, so any formatting or parsing
        /// happens outside this class.
        /// </summary>
        public string EventTime { get; }

        public string AppName { get; }

        public string AppProductName { get; }

        public string AppCompany { get; }

        public string AppVersion { get; }

        public string AppProductVersion { get; }

        public string AppPath { get; }

        public string LastModified { get; }

        public SignatureState SignatureState { get; }

        public string CertificateSubject { get; }

        public string CommandLine { get; }

        public string ParentProcess { get; }

        public string RemoteDomainName { get; }

        public string RemotePort { get; }
    }
}

/*
 * Decides whether the running OS matches a version rule. The OS version is read once, with Windows
 * 10 builds 22000 and up treated as 11.0, and stored as a packed integer so rules reduce to
 * integer comparisons.
 */
using System;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Container;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    [ExportEx(typeof(IVersionChecker), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class VersionChecker : IVersionChecker
    {
        private readonly int _osVersionNumber;

        private readonly Regex _validVersionRegex = new Regex(@"^[0-9]+\.[0-9]+$");

        public VersionChecker(IEnvironment environment)
        {
            // if we are running under version 10
            var osVersion = environment.OsVersion.Version;
            if (osVersion.Major == 10 && osVersion.Minor == 0 && osVersion.Build >= 22000) // is windows 11
            {
                osVersion = new Version(11, 0);
            }

            _osVersionNumber = VersionToNumber($"{osVersion.Major}.{osVersion.Minor}");
        }

        /// <summary>
        /// Accepted forms: empty (always true), "X.Y+" (OS at least X.Y), "X.Y-" (OS at most X.Y),
        /// "A.B-C.D" (inclusive range) and "X.Y" (exact). The sign flips the difference, e.g. on
        /// 10.0 the rule 11.0- gives (655360 - 720896) * -1 &gt;= 0, so true.
        /// </summary>
        public bool IsSupported(string versionRule)
        {
            if (string.IsNullOrEmpty(versionRule))
            {
                return true;
            }

            int direction = 0;
            if (versionRule.EndsWith("+"))
            {
                direction = 1;
            }
            else if (versionRule.EndsWith("-"))
            {
                direction = -1;
            }

            if (direction != 0)
            {
                // remove + / - at the end
                versionRule = versionRule.Substring(0, versionRule.Length - 1);
                int ruleVersion = VersionToNumber(versionRule);
                return ((_osVersionNumber - ruleVersion) * direction) >= 0;
            }

            // Reached only without a trailing sign, so a dash here separates a range; more than
            // one dash throws.
            var versions = versionRule.Split('-');
            if (versions.Length > 2)
            {
                throw new ArgumentOutOfRangeException($"Incorrect range of OSs in the rule: {versionRule}");
            }

            if (versions.Length == 2)
            {
                int minimumOsRequirement = VersionToNumber(versions[0]);
                int maximumOsRequirement = VersionToNumber(versions[1]);
                return minimumOsRequirement <= _osVersionNumber && maximumOsRequirement >= _osVersionNumber;
            }

            return VersionToNumber(versions[0]) == _osVersionNumber;
        }

        /// <summary>
        /// Packs major into the high 16 bits and adds minor, so 6.3 gives 393219 and 10.0 gives
        /// 655360, and integer order follows version order while minor is below 65536. Text other
        /// than digits.digits throws ArgumentException.
        /// </summary>
        private int VersionToNumber(string osVersion)
        {
            if (!_validVersionRegex.IsMatch(osVersion))
            {
                throw new ArgumentException($"Not supported OS version string in the rule {osVersion}");
            }

            var split = osVersion.Split('.');
            if (split.Length != 2)
            {
                return 0;
            }

            return (Convert.ToInt32(split[0]) << 16) + Convert.ToInt32(split[1]);
        }
    }
}

using System.Text.RegularExpressions;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class CertificateSubjectExtensions
    {
        private static readonly Regex CommonNamePattern = new Regex(@"(?:^|,)\s*CN=(?:""(?<name>(?:[^""]|"""")*)""|(?<name>[^,]*))", RegexOptions.IgnoreCase);

        /// <summary>
        /// The common name of a certificate subject: "CN=Mozilla Corporation, O=Mozilla Corporation, C=US"
        /// gives "Mozilla Corporation". A subject without one is given back as it is; null stays null.
        /// </summary>
        public static string GetCommonName(this string subject)
        {
            if (subject == null)
            {
                return null;
            }

            var match = CommonNamePattern.Match(subject);
            return match.Success ? match.Groups["name"].Value.Replace("\"\"", "\"").Trim() : subject;
        }
    }
}

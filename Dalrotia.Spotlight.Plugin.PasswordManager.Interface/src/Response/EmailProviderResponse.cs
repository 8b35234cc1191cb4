/*
 * Reports an email address for the user together with its source; the static factories pair each
 * address with a fixed EmailSource through one shared helper.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response {
    [Serializable]
    public class EmailProviderResponse : DefaultResponse {
        /// <summary>
        /// A new instance on every read, with an empty address and source None.
        /// </summary>
        public static EmailProviderResponse Empty =>
            CreateResponse(string.Empty, EmailSource.None);

        /// <summary>
        /// False for both null and empty addresses, so Empty never reports an available email.
        /// </summary>
        public bool IsEmailAvailable => !string.IsNullOrEmpty(Email);

        public string Email { get; set; }

        public EmailSource EmailSource { get; set; }

        public static EmailProviderResponse RegisteredUser(string email) =>
            CreateResponse(email, EmailSource.RegisteredUser);

        public static EmailProviderResponse WindowsUser(string email) =>
            CreateResponse(email, EmailSource.WindowsUser);

        private static EmailProviderResponse CreateResponse(
            string email,
            EmailSource emailSource
        ) {
            var response = new EmailProviderResponse {
                Email = email,
                EmailSource = emailSource
            };

            return response;
        }
    }
}

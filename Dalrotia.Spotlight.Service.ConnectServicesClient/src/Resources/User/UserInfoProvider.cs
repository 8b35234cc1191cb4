/*
 * Tracks the user's email from backend login actions. The constructor subscribes one handler to
 * both the v1 and v2 backend /actions locations. Email is replaced only when a POST notification
 * carries an action of type "login" whose custom attributes have action_cause equal to
 * "new_license". Any other notification leaves Email as it was, and UpdateEmail is the only code
 * that sets it.
 */
using System.Collections.Generic;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Service.Core.Services.Profile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User
{
    [ExportEx(typeof(IManagedService)), ExportEx(typeof(IUserInfoProvider))]
    public class UserInfoProvider : IManagedService, IUserInfoProvider
    {
        public Maybe<string> Email { get; private set; }

        private readonly ResourceLocation _backendV2ActionsLocation =
            new ResourceLocation("backend", "/v2/actions");

        private readonly ResourceLocation _backendV1ActionsLocation =
            new ResourceLocation("backend", "/v1/actions");

        public UserInfoProvider(IAcpMessageBroker messageBroker)
        {
            messageBroker.CreateSubscription<Actions>(
                _backendV2ActionsLocation,
                OnBackendActionsNotification);

            messageBroker.CreateSubscription<Actions>(
                _backendV1ActionsLocation,
                OnBackendActionsNotification);
        }

        private void OnBackendActionsNotification(Notification<Actions> notification)
        {
            // Each Where stops the chain when its check fails, and each Select maps to the next
            // stage. Example: a POST with ActionType "login" and Custom containing action_cause
            // "new_license" plus an email entry stores that email; the same action with
            // action_cause "renewal" stops at HasValidActionCause, and Email is unchanged.
            Maybe.Some(notification)
                .Where(IsNotificationVerbPost)
                .Select(GetActions)
                .Where(IsActionTypeLogin)
                .Select(GetCustomAttributes)
                .Where(HasValidActionCause)
                .Select(GetUserEmail)
                .MatchSome(UpdateEmail);
        }

        private static bool IsNotificationVerbPost(Notification<Actions> notification) =>
            notification.Verb == "POST";

        private static Actions GetActions(Notification<Actions> notification) =>
            notification.Payload?.Data?.Attributes;

        private static bool IsActionTypeLogin(Actions action) =>
            action.ActionType == "login";

        private static Dictionary<string, string> GetCustomAttributes(Actions action) =>
            action.Custom;

        /// <summary>
        /// A missing action_cause key cannot equal "new_license", so such notifications are
        /// dropped.
        /// </summary>
        private static bool HasValidActionCause(
            Dictionary<string, string> customAttributes) =>
            customAttributes.GetValueOrDefault("action_cause") == "new_license";

        private static string GetUserEmail(
            Dictionary<string, string> customAttributes) =>
            customAttributes.GetValueOrDefault("email");

        private void UpdateEmail(string email) => Email = email;
    }
}

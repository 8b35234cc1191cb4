/*
 * Wraps the settings service for allowed-process exclusions. Every call targets the
 * AllowedProcesses provider and names the operation in the setting name, such as
 * GetUserExcludedProcesses or RemoveUserExcludedProcess. Reads return lists of behavior-based
 * detection exclusions or user-excluded processes and fall back to a new empty list when the
 * service does not answer Success. Writes add, remove or delete all entries and report only
 * whether the service answered Success. The client's SettingsChanged event is re-raised as this
 * model's own, which AllowedProcessesViewModel uses to reload its list.
 */
using System;
using System.Collections.Generic;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    [ExportEx(typeof(IAllowedProcessesModel))]
    internal class AllowedProcessesModel : IAllowedProcessesModel
    {
        private readonly ISettingsServiceClient _client;

        public AllowedProcessesModel(ISettingsServiceClient settingsClient)
        {
            _client = settingsClient;
            // Forwards every SettingsChanged raised by the client, with this model as sender and
            // empty event args.
            _client.SettingsChanged += (s, e) => this.SettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<BehaviorBasedDetection> GetBehaviorBasedDetectionExclusions()
        {
            var response = _client.GetSetting<List<BehaviorBasedDetection>>(
                new GetSettingArgs
                {
                    SettingsProviderKey = "AllowedProcesses",
                    Name = "GetBehaviorBasedDetectionExclusions"
                });
            // A failed read is indistinguishable from an empty list for callers.
            if (response.Response != EResponse.Success)
            {
                return new List<BehaviorBasedDetection>();
            }
            return response.Value;
        }

        public List<UserExcludedProcess> GetUserExcludedProcesses()
        {
            var response = _client.GetSetting<List<UserExcludedProcess>>(
                                                          new GetSettingArgs
                                                           {
                                                               SettingsProviderKey = "AllowedProcesses",
                                                               Name = "GetUserExcludedProcesses"
                                                           });
            if (response.Response != EResponse.Success) {
                return new List<UserExcludedProcess>();
            }
            return response.Value;
        }

        /// <summary>
        /// The file path is sent as given; a false result only means the service did not answer
        /// Success and carries no further detail.
        /// </summary>
        public bool TryAddUserExcludedProcess(string file)
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<string>
            {
                SettingsProviderKey = "AllowedProcesses",
                Name = "AddUserExcludedProcess",
                Value = file
            }).Response == EResponse.Success;
        }

        public bool TryRemoveBehaviorBasedDetectionExcludedProcess(BehaviorBasedDetection detection)
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<BehaviorBasedDetection>
            {
                SettingsProviderKey = "AllowedProcesses",
                Name = "RemoveBehaviorBasedDetectionExcludedProcess",
                Value = detection
            }).Response == EResponse.Success;
        }

        public bool TryRemoveUserExcludedProcess(UserExcludedProcess process)
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<UserExcludedProcess>
            {
                SettingsProviderKey = "AllowedProcesses",
                Name = "RemoveUserExcludedProcess",
                Value = process
            }).Response == EResponse.Success;
        }

        /// <summary>
        /// Sends the DeleteAll operation; what it clears is decided by the service.
        /// </summary>
        public bool TryDeleteAll()
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<object>
            {
                SettingsProviderKey = "AllowedProcesses",
                Name = "DeleteAll",
                Value = new object()
            }).Response == EResponse.Success;
        }

        public event EventHandler SettingsChanged;
    }
}

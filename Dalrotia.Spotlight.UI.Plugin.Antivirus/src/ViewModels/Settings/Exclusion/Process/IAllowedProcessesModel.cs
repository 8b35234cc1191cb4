/*
 * Model contract over two process lists, returned as List<BehaviorBasedDetection> and
 * List<UserExcludedProcess>. Changes go through Try methods that return bool. SettingsChanged is
 * the non-generic System.EventHandler, because the local EventHandler delegate is generic and so
 * has a different arity.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    interface IAllowedProcessesModel
    {
        List<BehaviorBasedDetection> GetBehaviorBasedDetectionExclusions();

        List<UserExcludedProcess> GetUserExcludedProcesses();

        bool TryAddUserExcludedProcess(string file);

        bool TryRemoveBehaviorBasedDetectionExcludedProcess(BehaviorBasedDetection detection);

        bool TryRemoveUserExcludedProcess(UserExcludedProcess process);

        bool TryDeleteAll();

        event EventHandler SettingsChanged;
    }
}

/*
 * Read-only, bindable view of one application's update status: identity, name, version, severity,
 * manual update address and status flags. It raises property changes so views can refresh.
 * UpdateState is the only member that takes input, used to move the app to a new workflow state.
 */
using System;
using System.ComponentModel;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
    public interface IAppViewModel : INotifyPropertyChanged
    {
        ProductIdentifier Id { get; }
        
        string Name { get; }

        string CurrentVersion { get; }

        bool IsUpToDate { get; }

        bool IsSelected { get; }

        bool IsOutdated { get; }

        bool IsUpdating { get; }

        bool IsRestartRequired { get; }
        
        bool IsUpdatedInCurrentSession { get; }

        Uri ManualUpdateUrl { get; }
        
        AppWorkflowState InitialState { get; }

        ProductUpdateSeverity UpdateSeverity { get; }

        void UpdateState(AppWorkflowState newState);
    }
}

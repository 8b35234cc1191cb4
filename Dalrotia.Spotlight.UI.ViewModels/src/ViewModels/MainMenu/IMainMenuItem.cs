using System;
using System.ComponentModel;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    /// <summary>
    /// One entry of the left main menu.
    /// </summary>
    public interface IMainMenuItem : INotifyPropertyChanged, IDisposable
    {
        Category Category { get; }

        int PageIndex { get; }

        bool IsHidden { get; }

        bool IsSelected { get; set; }

        bool IsHovered { get; set; }

        bool AllowsSelection { get; }

        bool AllowsContentAnimation { get; }

        bool ShowNotification { get; set; }

        void UpdateProgress(double progress, bool cancelled);
    }
}

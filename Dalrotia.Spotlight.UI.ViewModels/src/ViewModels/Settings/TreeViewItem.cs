/*
 * Base tree node holding bindable expansion and selection state, with a Selected event raised each
 * time IsSelected turns true.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Functional;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    public class TreeViewItem : BindableBase
    {
        private bool _isSelected;
        private bool _isExpanded;

        public event EventHandler Selected;

        /// <summary>
        /// Depth in the tree, set by derived classes; SettingsMenuItem roots default to 0.
        /// </summary>
        public int HierarchyLevel { get; protected set; }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                SetProperty(ref _isExpanded, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Setting the same value again raises neither PropertyChanged nor Selected.
                if (_isSelected != value)
                {
                    SetProperty(ref _isSelected, value);
                    if (_isSelected)
                    {
                        // Invoked without a null check, so a handler must be attached before the
                        // item is first selected; SettingsMenuItem attaches one in its
                        // constructor.
                        this.Selected.Invoke(this, null);
                    }
                }
            }
        }
    }
}

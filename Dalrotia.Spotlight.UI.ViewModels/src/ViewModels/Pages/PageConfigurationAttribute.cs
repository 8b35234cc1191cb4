/*
 * Attribute carrying a page's title bar action set and left menu visibility; both are fixed at
 * construction and exposed read-only.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System;
    using Core.Ui.TitleBar;

    public class PageConfigurationAttribute : Attribute
    {
        public PageConfigurationAttribute(TitleBarActions operations, LeftMenuVisibility leftMenuVisibility)
        {
            TitleBarActions = operations;
            LeftMenuVisibility = leftMenuVisibility;
        }

        public TitleBarActions TitleBarActions { get; }

        public LeftMenuVisibility LeftMenuVisibility { get; }
    }
}

/*
 * Attribute carrying a logo visibility setting, fixed when the attribute is applied and readable
 * afterwards through a get-only property.
 */
using System;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    public class DialogConfigurationAttribute : Attribute
    {
        public DialogConfigurationAttribute(LogoVisibility logoVisibility)
        {
            LogoVisibility = logoVisibility;
        }

        public LogoVisibility LogoVisibility { get; }
    }
}

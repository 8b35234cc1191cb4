/*
 * Turns scan findings and an optional license into the status of the system tray icon. The dotted
 * custom icon with a translated tooltip is shown only when the findings hold a critical issue and
 * there is no pro license. Every other case yields a status with ShowCustomIcon false and no
 * tooltip or icon data.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.ExternalStatus
{
    [ExportEx(typeof(IExternalIconStatusFactory), IfAlreadyExported.AppendNotKeyed)]
    internal class ExternalIconStatusFactory : IExternalIconStatusFactory
    {
        private readonly ITranslator _translator;

        public ExternalIconStatusFactory(ITranslator translator)
        {
            _translator = translator;
        }

        /// <inheritdoc />
        public ExternalSystrayIconStatus Create(IReadOnlyCollection<Finding> findings, Maybe<LicenseInformation> maybeLicense)
        {
            // Counts only findings with a known severity and a non-zero value. For example, three
            // findings where one is UNKNOWN and one has Value 0 give a count of 1. This count is
            // used only for the tooltip, not for deciding whether the icon is shown.
            var issueCount = findings.Count(f => f.Severity != Severity.UNKNOWN && f.Value != 0);

            // A missing license counts as not pro, as does a license whose IsPro is false.
            var isNotPro = !maybeLicense.HasValue(license => license.IsPro());

            if (findings.HaveCriticalIssue() && isNotPro)
            {
                return CreateCustomIconStatus(issueCount);
            }
            else
            {
                return CreateNoCustomIconStatus();
            }
        }

        private ExternalSystrayIconStatus CreateNoCustomIconStatus()
        {
            return new ExternalSystrayIconStatus { ShowCustomIcon = false };
        }

        private ExternalSystrayIconStatus CreateCustomIconStatus(int issueCount)
        {
            // Both the icon and its signature file are resolved against the application's base
            // directory, so they must be present there.
            var status = new ExternalSystrayIconStatus
            {
                ShowCustomIcon = true,
                TooltipText = GetTooltipText(issueCount),
                CustomIcon = new CustomIconData
                {
                    Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dalrotia_icon_dot.ico"),
                    SignaturePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dalrotia_icon_dot.ico.sig"),
                    Identifier = "OpenWithOrangeDot"
                }
            };
            return status;
        }

        /// <summary>
        /// A count of exactly 1 uses a separate key with no placeholder. Every other count,
        /// including 0, is formatted into the plural key.
        /// </summary>
        private string GetTooltipText(int issueCount)
        {
            // Context: Tooltip text for the system tray icon if issues have been found during a smart scan.
            // Placeholder: {0} = number of issues
            return issueCount == 1
                ? _translator.Translate("TrayIconTooltipSmartScanResult1")
                : _translator.TranslateFormat("TrayIconTooltipSmartScanResult", issueCount);
        }
    }
}

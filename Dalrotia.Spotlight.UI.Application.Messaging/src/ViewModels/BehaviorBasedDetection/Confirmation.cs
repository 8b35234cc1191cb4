/*
 * Supplies the text and two commands for a confirmation step. The title joins the company name
 * with a translated warning title, and the description formats the company name into a translated
 * template. Each command only raises its event, so the owner decides what allowing or closing
 * does.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.BehaviorBasedDetection
{
    public class Confirmation : IInternalContent
    {
        private readonly ITranslationManager _translation;
        public event Action WasAllowed;
        public event Action WasClosed;

        public Confirmation(ITranslationManager translation)
        {
            _translation = translation;
            // With no subscriber attached, executing either command does nothing.
            AllowCommand = new DelegateCommand(() => WasAllowed?.Invoke());
            CloseCommand = new DelegateCommand(() => WasClosed?.Invoke());
        }

        public string Title => ProductDefinitions.CompanyName + " - " + _translation.Translate("NotificationTitleSecurityWarning");
        public string Subtitle => _translation.Translate("NotificationSensorDetectionAllowConfirmationSubtitle");
        public string Desc => string.Format(_translation.Translate("NotificationSensorDetectionAllowConfirmationDesc"), ProductDefinitions.CompanyName);
        public ICommand AllowCommand { get; }
        public ICommand CloseCommand { get; }
    }
}

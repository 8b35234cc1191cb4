/*
 * Wraps one scan action-on-detection choice as a combobox item: the enum value plus translated
 * option text and either a recommendation annotation or a warning. The texts are filled in at
 * construction and filled in again whenever the language changes. Each setter goes through
 * SetProperty, so bound views update when a translation changes.
 */
using Prism.Mvvm;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    public class ActionOnDetectionViewModel : ViewModel
    {
        private string _text;
        private string _annotation;
        private string _warning;

        public ActionOnDetectionViewModel(AvScanActionOnDetection actionOnDetection, ITelemetryServiceClient telemetry, ITranslator translation) : base(telemetry, translation)
        {
            ActionOnDetection = actionOnDetection;
            // Gives stable ids such as AID_ActionOnDetectionComboboxItem_Quarantine, because
            // interpolation formats the enum by its name.
            AutomationId = $"AID_ActionOnDetectionComboboxItem_{ActionOnDetection}";

            GetTranslatedFields();
        }

        public AvScanActionOnDetection ActionOnDetection { get; }

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                SetProperty(ref _text, value);
            }
        }

        public string Annotation
        {
            get
            {
                return _annotation;
            }
            set
            {
                SetProperty(ref _annotation, value);
            }
        }

        public string AutomationId { get; }

        public string Warning
        {
            get
            {
                return _warning;
            }

            set
            {
                SetProperty(ref _warning, value);
            }
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Looking the texts up again after the base handler lets the item follow the new
            // language without being rebuilt.
            GetTranslatedFields();
        }

        private void GetTranslatedFields()
        {
            // Keys are built from the enum name. For Quarantine this reads
            // AvSchedulerAddEditActionOnDetectionQuarantineOption, and below it reads
            // AvSchedulerAddEditActionOnDetectionQuarantineWarning.
            Text = Translation.Translate($"AvSchedulerAddEditActionOnDetection{ActionOnDetection}Option");
            // Delete gets only the recommended annotation; every other action gets only a warning,
            // and the other field stays null.
            if (ActionOnDetection == AvScanActionOnDetection.Delete)
            {
                Annotation = Translation.Translate($"AvSchedulerAddEditActionOnDetectionRecommended");
            }
            else
            {
                Warning = Translation.Translate($"AvSchedulerAddEditActionOnDetection{ActionOnDetection}Warning");
            }
        }
    }
}

/*
 * Wraps a SchedulingMode value as a bindable item whose text and annotation are translated on
 * every read. Each time the translator's language feed emits, it raises change notifications for
 * both, so bound views re-read them. Dispose ends that subscription.
 */
using System;
using System.ComponentModel;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.ViewModels.Scheduler
{
    public sealed class SchedulerMode : INotifyPropertyChanged, IDisposable
    {
        private readonly string _annotationLocId;
        private readonly ITranslator _translation;
        private readonly IDisposable _languageChangesSubscription;

        public SchedulerMode(ITranslator translation, SchedulingMode mode, string annotationLocId)
        {
            _translation = translation;
            Mode = mode;
            _annotationLocId = annotationLocId;
            // Only Text and Annotation are re-raised because Mode and AutomationId do not depend
            // on the language.
            _languageChangesSubscription = _translation.LanguageChangeFeed.Subscribe(_ => 
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Annotation"));
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null, empty or whitespace id gives an empty string without calling Translate.
        /// </summary>
        public string Annotation => !string.IsNullOrWhiteSpace(_annotationLocId) ? _translation.Translate(_annotationLocId) : string.Empty;
        /// <summary>
        /// The key is built from the enum member's name, so renaming a member changes which
        /// translation is looked up.
        /// </summary>
        public string Text => _translation.Translate($"SchedulerTiming{Mode}");
        public string AutomationId => $"AID_SchedulerMode{Mode}";
        
        
        public SchedulingMode Mode { get; }

        public void Dispose()
        {
            _languageChangesSubscription?.Dispose();
        }
    }
}

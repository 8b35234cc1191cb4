using Dalrotia.Spotlight.UI.Styles.Converter;
using Dalrotia.Spotlight.UI.Resources;
using System.ComponentModel;
using System;
using System.Globalization;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Cleaned result entry with a translated description
    /// </summary>
    public class ResultCleaned : INotifyPropertyChanged
    {
        /// <summary>
        /// The description holding text
        /// </summary>
        public string DescriptionLocId { private get; set; }

        /// <summary>
        /// The translated description, formatted with the value
        /// </summary>
        public string Description
        {
            get
            {
                // A missing translation shows the raw LocId instead.
                var yieldResult = TranslationManager.Instance.Translate(DescriptionLocId);
                if (yieldResult == null)
                    return DescriptionLocId;
                if (IsSize)
                {
                    // The translated text supplies the format. Its {0} receives the value,
                    // converted to a size text by FileSizeConverter when IsSize is set.
                    return string.Format(yieldResult, new FileSizeConverter().Convert(Value, default, null, CultureInfo.InvariantCulture));
                }
                else
                {
                    return string.Format(yieldResult, Value);
                }
            }
        }

        /// <summary>
        /// The cleaned value
        /// </summary>
        public long Value { get; set; }
        /// <summary>
        /// Whether the value is a file size
        /// </summary>
        public bool IsSize { get; set; }

        /// <summary>
        /// Gets fired if the property gets updated
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is needed to re-apply the translation string object to the text box which may need
        /// this mechanism.
        /// </summary>
        public ResultCleaned()
        {
            // Description is built on every read, so raising the change re-translates it. Value
            // and IsSize raise no change themselves.
            TranslationManager.Instance.LanguageChanged += (sender, args) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
        }
    }
}

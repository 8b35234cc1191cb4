using Dalrotia.Spotlight.Common.Interface.Arguments;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    /// <summary>
    /// Funnel telemetry for install, usage and feedback events.
    /// </summary>
    public interface IAarrrEventTracker
    {
        /// <summary>
        /// Install also sends the gd id.
        /// </summary>
        void Install(string result, string gdId);
        void Uninstall(string result);
        /// <summary>
        /// Track the id of the clicked element
        /// </summary>
        /// <param name="featureName">The id of the clicked element e.g:`gameBooster`</param>
        /// <param name="source">contextMenu/systray/dashboard</param>
        /// <param name="additionalProperties">optional</param>
        void FeatureUsed(string featureName, string source, IReadOnlyDictionary<string, object> additionalProperties = null);

        /// <summary>
        /// Track the id of the clicked element
        /// </summary>
        /// <param name="featureName">The id of the clicked element e.g:`gameBooster`</param>
        /// <param name="additionalProperties">optional</param>
        void FeatureUsed(string featureName, IReadOnlyDictionary<string, object> additionalProperties = null);
        /// <summary>
        /// Sends a periodic heartbeat with extra properties.
        /// </summary>
        void Heartbeat(IReadOnlyDictionary<string, object> additionalProperties);
        /// <summary>
        /// Source and variant say where the app was opened from.
        /// </summary>
        void AppOpen(string name, string source, string sourceVariant);
        /// <summary>
        /// Track when a feature is opened.
        /// This is only for feature that are using the same app as their entry.
        /// Using the dashboard app to launch other apps is not a feature open.
        /// </summary>
        /// <param name="featureName">The name of the feature clicked e.g:`gameBooster`</param>
        void FeatureOpen(string featureName);
        /// <summary>
        /// Track when a feature is opened.
        /// This is only for feature that are using the same app as their entry.
        /// Using the dashboard app to launch other apps is not a feature open.
        /// </summary>
        /// <param name="featureName">The name of the feature clicked e.g:`gameBooster`</param>
        /// <param name="source">The source of this event</param>
        void FeatureOpen(string featureName, string source);
        /// <summary>
        /// Triggered tells automatic prompts apart from user-opened ones.
        /// </summary>
        void FeedbackOpen(string source, bool triggered);
        /// <summary>
        /// Trigger name and properties describe which in-product message was clicked.
        /// </summary>
        void InProductMessageClicked(string triggerName, IReadOnlyDictionary<string, object> additionalProperties);
        void InProductMessageShown(string triggerName, IReadOnlyDictionary<string, object> additionalProperties);
        /// <summary>
        /// Rating and comments come with a flag for whether the form was completed.
        /// </summary>
        void CustomerFeedback(FeedbackSource source, bool triggered, int rating, string comments, bool complete);
        /// <summary>
        /// Records that a feature was scheduled; properties are optional.
        /// </summary>
        void FeatureScheduled(string featureName, IReadOnlyDictionary<string, object> additionalProperties=null);
    }
}

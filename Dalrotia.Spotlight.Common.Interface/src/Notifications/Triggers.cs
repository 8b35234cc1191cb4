/*
 * Defines a serializable trigger with a name, source, string parameters and an Id drawn from a
 * process-wide counter, plus event arguments that carry one trigger. The public factory methods
 * each call the full constructor, so every trigger they build gets a fresh Id. Triggers compare by
 * exact type and Id, not by name or parameters.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    [DataContract]
    public class Trigger
    {
        /// <summary>
        /// Shared by all threads and incremented atomically, so concurrent creations get distinct
        /// Ids, starting at 1.
        /// </summary>
        private static long _lastTriggerId;

        private Trigger()
        {
        }

        private Trigger(string name) : this(name, string.Empty, new Dictionary<string, string>())
        {
        }

        private Trigger(string name, string source) : this(name, source, new Dictionary<string, string>())
        {
        }

        private Trigger(string name, string source, Dictionary<string, string> parameters)
        {
            Id = CreateId();
            // A null dictionary becomes an empty one, so factory-built triggers never carry null
            // Parameters.
            Parameters = parameters ?? new Dictionary<string, string>();
            Name = name;
            Source = source;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Dictionary<string, string> Parameters { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Source { get; set; }

        /// <summary>
        ///     Creates a new trigger.
        /// </summary>
        /// <param name="name">Name of the trigger.</param>
        /// <param name="parameters">
        ///     Dictionary containing the parameters for the trigger. Case sensitive.
        ///     Can be null.
        /// </param>
        /// <returns>The created instance</returns>
        public static Trigger Create(string name, Dictionary<string, string> parameters)
        {
            return new Trigger(name, string.Empty, parameters);
        }

        public static Trigger Create(string name)
        {
            return new Trigger(name);
        }

        public static Trigger Create(string name, string source)
        {
            return new Trigger(name, source);
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // Trigger even with the same Id.
            if (obj == null || GetType() != obj.GetType()) return false;

            var other = obj as Trigger;

            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            // Id has a public setter; changing it on a trigger held in a hash set or dictionary
            // makes that entry unreachable.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        private static string CreateId()
        {
            // Formats the counter as decimal text: the first trigger gets "1", the second "2".
            return Interlocked.Increment(ref _lastTriggerId).ToString();
        }
    }

    /// <summary>
    /// Event arguments carrying one trigger, stored as given.
    /// </summary>
    public class TriggerEventArgs : EventArgs
    {
        public TriggerEventArgs(Trigger trigger)
        {
            Trigger = trigger;
        }

        public Trigger Trigger { get; }
    }
}

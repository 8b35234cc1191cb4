/*
 * Immutable value pairing an integer progress value with an installation step. Equality and
 * hashing use both fields. Changes are made by copying through the With methods, which replace one
 * field and keep the other.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface
{
    public struct InstallationProgress : IEquatable<InstallationProgress>
    {
        public InstallationProgress(int value, InstallationProgressStep step)
        {
            Value = value;
            Step = step;
        }

        public int Value { get; }
        public InstallationProgressStep Step { get; }

        /// <summary>
        /// Returns a new copy and leaves this instance unchanged, so callers must keep the returned
        /// value.
        /// </summary>
        public InstallationProgress WithProgress(int progress) => new InstallationProgress(progress, Step);
        public InstallationProgress WithStep(InstallationProgressStep step) => new InstallationProgress(Value, step);

        public bool Equals(InstallationProgress other) => Value == other.Value && Step == other.Step;

        public override bool Equals(object obj)
        {
            if (obj is InstallationProgress other) return Equals(other);
            return false;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal instances always hash alike.
        /// </summary>
        public override int GetHashCode() => (Value, Step).GetHashCode();

        /// <summary>
        /// Calls the static object.Equals, which boxes both values and reaches the overridden
        /// Equals(object). Two instances are therefore equal only when Value and Step both match.
        /// </summary>
        public static bool operator ==(InstallationProgress first, InstallationProgress second) => Equals(first, second);
        public static bool operator !=(InstallationProgress first, InstallationProgress second) => !(first == second);
    }
}

/*
 * Models the state a stage reports when evaluated, as a closed set of nested subclasses that each
 * answer two flags. Inactive is neither active nor running, Running and Resumed are both, and
 * Paused and Completing are active but not running. The parameterless states are shared
 * singletons, while Paused and Resumed are built per call and carry pause reasons. Equality is by
 * runtime type, and paused and resumed states also compare their reasons.
 */
using Dalrotia.Common.Guards;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    internal abstract class State
    {
        internal sealed class Inactive : State
        {
            public override string ToString() => nameof(Inactive);
            public override bool IsActive => false;
            public override bool IsRunning => false;
        }

        internal sealed class Running : State
        {
            public override string ToString() => nameof(Running);
            public override bool IsActive => true;
            public override bool IsRunning => true;
        }

        internal interface IInterruptedFlow
        {
            IEnumerable<PauseReason> PauseReasons { get; }
        }

        internal sealed class Paused : InterruptedFlow
        {
            public Paused(IEnumerable<PauseReason> reasons) : base(reasons) { }
            public override string ToString() => $"{nameof(Paused)} {string.Join(",", PauseReasons)}";
            public override bool IsActive => true;
            public override bool IsRunning => false;
        }

        internal sealed class Resumed : InterruptedFlow
        {
            public Resumed(IEnumerable<PauseReason> reasons) : base(reasons) { }
            public override string ToString() => $"{nameof(Resumed)} {string.Join(",", PauseReasons)}";
            public override bool IsActive => true;
            public override bool IsRunning => true;
        }

        internal sealed class Completing : State
        {
            public override string ToString() => nameof(Completing);

            public override bool IsActive => true;
            public override bool IsRunning => false;
        }

        internal abstract class InterruptedFlow : State, IInterruptedFlow
        {
            private readonly IEnumerable<PauseReason> _reasons;
            public IEnumerable<PauseReason> PauseReasons => _reasons;

            protected InterruptedFlow(IEnumerable<PauseReason> reasons)
            {
                _reasons = Guard.NotNull(reasons, nameof(reasons));
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj)) return true;
                if (GetType() != obj?.GetType()) return false;
                // The type check above already ensures obj is an interrupted flow, so equality
                // comes down to SequenceEqual. That comparison is order sensitive: Paused(A, B)
                // does not equal Paused(B, A).
                return !(obj is IInterruptedFlow other) || PauseReasons.SequenceEqual(other.PauseReasons);
            }

            public override int GetHashCode()
            {
                // Folds each reason into the type's hash as h * 31 + hash(r), wrapping on
                // overflow. With no reasons the result is just the type's hash, and equal
                // sequences give equal hashes, in line with Equals.
                return PauseReasons.Aggregate(GetType().GetHashCode(), (h, r) => unchecked(h * 31 + EqualityComparer<PauseReason>.Default.GetHashCode(r)));
            }
        }

        private static readonly State TheInactive = new Inactive();
        private static readonly State TheRunning = new Running();
        private static readonly State TheCompleting = new Completing();

        public abstract bool IsActive { get; }
        public abstract bool IsRunning { get; }

        public static State GetInactive() => TheInactive;
        public static State GetRunning() => TheRunning;
        public static State CreatePaused(params PauseReason[] reasons) => new Paused(reasons);
        public static State CreateResumed(params PauseReason[] reasons) => new Resumed(reasons);
        public static State GetCompleting() => TheCompleting;

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return GetType() == obj?.GetType();
        }

        public override int GetHashCode()
        {
            // Hashing the ToString text agrees with type-based equality for the singleton states,
            // whose text is just the type name.
            return ToString().GetHashCode();
        }
    }
}

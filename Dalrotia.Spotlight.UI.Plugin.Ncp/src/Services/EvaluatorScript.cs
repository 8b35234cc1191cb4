using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    /// <summary>
    /// A message content script composed of a name and a list of arguments
    /// </summary>
    public sealed class EvaluatorScript : System.IEquatable<EvaluatorScript>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluatorScript"/> class.
        /// </summary>
        /// <param name="name">Name of the script</param>
        /// <param name="args">Array of script arguments</param>
        public EvaluatorScript(string name, params object[] args)
        {
            // Both are guarded, so Equals and GetHashCode can dereference Name and Args without
            // null checks. A call with no arguments gives an empty array.
            Name = Guard.NotNull(name, nameof(name));
            Args = Guard.NotNull(args, nameof(args));
        }

        /// <summary>
        /// Name of the script
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// A list of arguments that should be passed to the script
        /// </summary>
        public object[] Args { get; }

        /// <inheritdoc/>
        public override int GetHashCode() => (Name, Args.Length).GetHashCode();

        /// <summary>
        /// Checks equality of two objects
        /// </summary>
        /// <param name="obj">object to be compared</param>
        /// <returns>true if objects are same</returns>
        public override bool Equals(object obj) => Equals(obj as EvaluatorScript);

        /// <summary>
        /// Checks equality of two objects
        /// </summary>
        /// <param name="other">Object to be compared</param>
        /// <returns>true if objects are same</returns>
        public bool Equals(EvaluatorScript other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // The hash uses only the name and the argument count, so scripts that compare equal
            // here always hash alike.
            return Name.Equals(other.Name) && AreArgsEqualTo(other.Args);
        }

        private bool AreArgsEqualTo(IReadOnlyList<object> otherArgs)
        {
            if (Args.Length != otherArgs.Count)
            {
                return false;
            }

            // Compares the arguments by position with object.Equals, so array arguments match only
            // by reference, e.g. two separate new int[] { 1 } differ.
            return !Args.Where((t, i) => !Equals(t, otherArgs[i])).Any();
        }
    }
}

namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response
{
    #region Using Directives

    using System;

    #endregion

    #region -Game Class-

    /// <summary>
    /// The Game Class, defining the game's information.
    /// </summary>
    [Serializable]
    public sealed class Game : IEquatable<Game>
    {
        #region Fields

        private readonly Int32 _hashCode;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a game entry for an executable path. The path is the identity, and the name is
        /// only a display label that falls back to the file name.
        /// </summary>
        public Game(String path, String name = "")
        {
            // A null path becomes empty so that the name fallback, hashing and comparisons below
            // never see null.
            this.Path = path ?? String.Empty;
            // A null or empty name takes the file name without extension, e.g. "C:\Games\foo.exe"
            // gives "foo".
            this.Name = String.IsNullOrEmpty(name)
                ? System.IO.Path.GetFileNameWithoutExtension(this.Path)
                : name;

            // MinValue stands for "never played" until a session is recorded.
            this.LastPlayed = DateTime.MinValue;
            // New entries opt in to optimization by default, with both session counters starting
            // at zero.
            this.IsOptimizationEnabled = true;
            this.SessionsOptimized = 0;
            this.SessionsPlayed = 0;

            // The hash is computed once from the lowercased file name of the path. It stays fixed
            // because Path is get-only, while Name and the counters may change. "C:\A.exe" and
            // "c:\a.exe" hash alike.
            this._hashCode = System.IO.Path.GetFileName(this.Path).ToLowerInvariant().GetHashCode();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the game.
        /// </summary>
        /// <value>
        /// A string representing the name of the game.
        /// </value>
        public String Name { get; set; }

        /// <summary>
        /// Gets the path of the game's executable.
        /// </summary>
        /// <value>
        /// A string representing the path of the game's executable.
        /// </value>
        public String Path { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this game will be optimized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this game will be optimized; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsOptimizationEnabled { get; set; }

        /// <summary>
        /// Gets or sets the number of played game sessions.
        /// </summary>
        /// <value>
        /// The number of played game sessions.
        /// </value>
        public Int32 SessionsPlayed { get; set; }

        /// <summary>
        /// Gets or sets the number of optimized game sessions.
        /// </summary>
        /// <value>
        /// The number of optimized game sessions.
        /// </value>
        public Int32 SessionsOptimized { get; set; }

        /// <summary>
        /// Gets or sets the date of the last session.
        /// </summary>
        /// <value>
        /// The date of the last session.
        /// </value>
        public DateTime LastPlayed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a game play session is in progress.
        /// </summary>
        /// <value>
        /// <c>true</c> if a game play session is in progress; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsPlayInProgress { get; set; }

        #endregion

        #region IEquatable<Game> Members

        public override Boolean Equals(Object obj)
        {
            // A null or non-Game argument becomes null, which the typed overload answers with
            // false.
            return this.Equals(obj as Game);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// <c>true</c> if the current object is equal to the other parameter; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        /// Handles path similarities, letter casing and full/relative path comparison.
        /// </remarks>
        public Boolean Equals(Game other)
        {
            // The same instance is always equal, so the string comparisons are skipped.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Paths equal ignoring case are a match regardless of Name.
            if (String.Equals(this.Path, other.Path, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Otherwise two entries also match when the file names and the display names both
            // agree ignoring case. For example, "D:\x\game.exe" and "game.exe" with the same Name
            // are equal. Because Name is settable, this result can change after an edit.
            var eq = String.Equals(
                System.IO.Path.GetFileName(this.Path),
                System.IO.Path.GetFileName(other.Path),
                StringComparison.OrdinalIgnoreCase);

            eq &= String.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);

            return eq;
        }

        #endregion

        #region Overrides

        /// <inheritdoc />
        public override Int32 GetHashCode() => this._hashCode;

        #endregion

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>
        /// <b>true</b> if both are equal; otherwise, <b>false</b>.
        /// </returns>
        public static Boolean operator ==(Game lhs, Game rhs) => Object.Equals(lhs, rhs);

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="lhs">The left hand side.</param>
        /// <param name="rhs">The right hand side.</param>
        /// <returns>
        /// <b>true</b> if both are not equal; otherwise, <b>false</b>.
        /// </returns>
        public static Boolean operator !=(Game lhs, Game rhs) => !(lhs == rhs);
    }

    #endregion
}

/*
 * Holds a named path with an integer Shown value and converts it to and from one tab-separated
 * line; identity covers Name and Path only.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class StartupGuardItem
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public int Shown { get; set; }

        public override string ToString()
        {
            return $"{Name}\t{Path}\t{Shown}";
        }

        /// <summary>
        /// Reads Name, Path and Shown from the first three tab-separated fields and ignores any
        /// further ones; a, b and 2 separated by tabs give Shown 2. Null input, fewer than three
        /// fields or a non-integer Shown return null instead of throwing.
        /// </summary>
        public static StartupGuardItem FromString(string str)
        {
            try
            {
                string[] parts = str.Split('\t');
                return new StartupGuardItem
                {
                    Name = parts[0],
                    Path = parts[1],
                    Shown = int.Parse(parts[2])
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as StartupGuardItem;
            if (item == null)
            {
                return false;
            }

            return Name == item.Name && Path == item.Path;
        }

        /// <summary>
        /// A constant stays consistent with Equals, because equal items always get the same code.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    /// <summary>
    /// Bit values stored in BootStoreItem.SystemAttributes; they can be combined.
    /// </summary>
    public static class BootStoreItemAttribute
    {
        public const int None = 0;
        public const int SysWow64 = 1;
        public const int ShadowCopyProtected = 2;
    }

    [Serializable]
    public class BootStoreItem
    {
        /// <summary>
        /// ID of the item, must be unique, is used for identifying an item in database
        /// and for its database content (when LoadIcons() is called and BootOptimizer sends
        /// this item to database as well)
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The kind of the item
        /// </summary>
        public BootStoreItemKind Kind { get; set; }

        /// <summary>
        /// The title of the item, used in SaveOriginalState().
        /// Currently this is the main key, can not be null or empty
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// State at the beginning of optimization, used in SaveOriginalState(), initial state of the item
        /// </summary>
        public BootStoreItemState OriginalState { get; set; }

        /// <summary>
        /// State at the end of optimization
        /// </summary>
        public BootStoreItemState OptimizedState { get; set; }

        /// <summary>
        /// Publisher string if available, can be null or empty
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// Used in SaveOriginalState
        /// Item does not have saved snapshot
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Used in LoadIcon()
        /// Item is or represents Windows system item (also driver system item)
        /// </summary>
        public bool IsSystem { get; set; }

        /// <summary>
        /// Used in SaveOriginalState
        /// Item is still valid
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Used in SaveOriginalState
        /// Item was initially valid
        /// </summary>
        public bool InitiallyValid { get; set; }

        /// <summary>
        /// Original window user, currently relevant for scheduled tasks only
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Target file
        /// </summary>
        public string TargetFile { get; set; }

        /// <summary>
        /// Target icon
        /// </summary>
        public string TargetIcon { get; set; }

        /// <summary>
        /// Target args if any
        /// </summary>
        public string TargetArgs { get; set; }

        /// <summary>
        /// System entry, used by the system backend
        /// </summary>
        public string SystemEntry { get; set; }

        /// <summary>
        /// System path, used by the system backend
        /// </summary>
        public string SystemPath { get; set; }

        /// <summary>
        /// System registy key for restore
        /// </summary>
        public string SystemRestore { get; set; }

        /// <summary>
        /// Particular attributes of the item. To be expanded.
        /// </summary>
        public int SystemAttributes { get; set; }

        /// <summary>
        /// The key (based on the Kind, Title and Attributes fields) that defines
        /// this boot item
        /// </summary>
        public string Key
        {
            get
            {
                // Kind, Title and SystemAttributes are concatenated without separators, so
                // distinct triples can produce the same string, such as title "A1" with attribute
                // 0 and title "A" with attribute 10. Changing this input changes every stored key.
                var key = Kind.ToString() + Title + SystemAttributes;
                // SHA-256 produces 32 bytes and so a 64-character upper-case hex key.
                using (var sha256 = new SHA256Managed())
                {
                    // A fresh instance per call; the hash object is not shared between threads.
                    sha256.Initialize();
                    sha256.ComputeHash(Encoding.UTF8.GetBytes(key));
                    // Reads the Hash property that ComputeHash filled in, and formats each byte as
                    // two upper-case hex digits.
                    return string.Concat(sha256.Hash.Select(x => x.ToString("X2")));
                }
            }
        }

        /// <summary>
        /// Does OriginalState != NewState or IsChecked == true (also includes registry exclusions)
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Meant for UI purposes by the service. Usually the same as IsChanged or excluded from registry database.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Description - may be empty or null keept for compatibility reasons, will be just ignored
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Shallow copy: string fields are shared, which is harmless because strings are immutable.
        /// </summary>
        public BootStoreItem Clone()
        {
            return (BootStoreItem) MemberwiseClone();
        }

        /// <summary>
        /// Safe means being delayed from an enabled or delayed state, applied neither to services
        /// nor to scheduled tasks, and only for valid, non-system items.
        /// </summary>
        public bool IsSafe()
        {
            return
                (OptimizedState == BootStoreItemState.Delayed) &&
                (OriginalState == BootStoreItemState.Enabled || OriginalState == BootStoreItemState.Delayed) &&
                (Kind != BootStoreItemKind.Service && Kind != BootStoreItemKind.Scheduler) &&
                (IsValid && !IsSystem);
        }
    }
}

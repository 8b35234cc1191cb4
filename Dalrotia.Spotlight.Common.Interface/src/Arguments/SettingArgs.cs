/*
 * Setting messages scoped by a settings provider key: set one, get one, reset one, set or get a
 * collection, and a change notice listing names. The set messages also build telemetry
 * dictionaries. Each holds a setting entry with the name, a category entry with the provider key,
 * and an entry keyed by the name lowercased with spaces turned into underscores that holds the
 * value as text. SetNonTrackableSettingArgs keeps that shape but blanks the value.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region SetSettingArgs

    [Serializable]
    public abstract class SettingArgs : DefaultArgs
    {
        public string SettingsProviderKey { get; set; }
    }

    [Serializable]
    public class SetSettingArgs<T> : SettingArgs
    {
        public string Name { get; set; }

        public T Value { get; set; }

        public string Source { get; set; }

        public bool IsUacRequired { get; set; }

        /// <summary>
        /// Value as text for tracking; a null Value gives an empty string. Subclasses override this
        /// to hide the value.
        /// </summary>
        protected virtual object TrackingValue => Value?.ToString() ?? string.Empty;

        public Dictionary<string, object> ToTrackingProperties()
        {
            // Example: Name "Auto Update", key "general", Value true gives setting=Auto Update,
            // category=general, auto_update=True. A null Name throws on ToLowerInvariant. A Name
            // that lowercases to "setting" or "category" makes the collection initializer's Add
            // throw ArgumentException on the duplicate key.
            var trackingProperties = new Dictionary<string, object>
                                     {
                                         { "setting", Name }
                                         , { "category", SettingsProviderKey }
                                         , { Name.ToLowerInvariant().Replace(" ", "_"), TrackingValue },
                                     };

            // Source is added only when it has visible text. The indexer overwrites rather than
            // throws, so a Name that maps to "source" loses its value entry here.
            if (!string.IsNullOrWhiteSpace(Source))
            {
                trackingProperties["source"] = Source;
            }

            return trackingProperties;
        }
    }

    [Serializable]
    public class SetNonTrackableSettingArgs<T> : SetSettingArgs<T>
    {
        /// <summary>
        /// Sends an empty string instead of the value, so the setting name and category are still
        /// tracked but not what it was set to.
        /// </summary>
        protected override object TrackingValue => string.Empty;
    }

    #endregion

    #region GetSettingArgs

    [Serializable]
    public class GetSettingArgs : SettingArgs
    {
        public string Name { get; set; }
    }

    #endregion

    #region ResetSettingArgs

    [Serializable]
    public class ResetSettingArgs : SettingArgs
    {
        public string Name { get; set; }

        public bool IsUacRequired { get; set; }

        /// <summary>
        /// IsUacRequired stays false unless assigned after construction.
        /// </summary>
        public ResetSettingArgs(string provider, string setting)
        {
            SettingsProviderKey = provider;
            Name = setting;
        }
    }

    #endregion

    #region SetSettingsArgs

    [Serializable]
    public class SetSettingsCollectionArgs : SettingArgs
    {
        public SetSettingsCollectionArgs(string settingsProviderKey, IEnumerable<Setting> value, bool isUacRequired)
        {
            SettingsProviderKey = settingsProviderKey;
            Value = value;
            IsUacRequired = isUacRequired;
        }

        public IEnumerable<Setting> Value { get; set; }

        public bool IsUacRequired { get; set; }

        public List<Dictionary<string, object>> ToTrackingProperties()
        {
            List<Dictionary<string, object>> trackingCollection = new List<Dictionary<string, object>>();

            // Value is enumerated once: a null Value throws, and an empty one returns an empty
            // list. Each Setting yields one dictionary shaped like
            // SetSettingArgs.ToTrackingProperties but without a source entry, with the same
            // null-name and duplicate-key behavior.
            foreach (var setting in Value)
            {
                var trackingProperties = new Dictionary<string, object>
                                     {
                                         { "setting", setting.Name }
                                         , { "category", SettingsProviderKey }
                                         , { setting.Name.ToLowerInvariant().Replace(" ", "_"), setting.Value?.ToString() ?? string.Empty },
                                     };

                trackingCollection.Add(trackingProperties);
            }

            return trackingCollection;
        }
    }
    #endregion

    #region GetSettingsCollectionArgs

    [Serializable]
    public class GetSettingsCollectionArgs : SettingArgs
    {
        public GetSettingsCollectionArgs(string settingsProviderKey)
        {
            SettingsProviderKey = settingsProviderKey;
        }
    }
    #endregion

    #region SettingsChangedArgs

    [Serializable]
    public class SettingsChangedArgs : SettingArgs
    {
        public string[] Names { get; set; }
    }

    #endregion
}

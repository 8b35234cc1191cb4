/*
 * Maps setting names to SettingInfo entries and turns them into Setting objects or typed defaults.
 * It is a serializable Dictionary, and the protected constructor hands serialization data to the
 * base class so a deserialized map keeps its entries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    [Serializable]
    public class SettingsMap : Dictionary<string, SettingInfo>, ISettingsMap
    {
        public SettingsMap()
        {
        }

        protected SettingsMap(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Evaluation is deferred, so each enumeration builds new Setting objects, and each starts
        /// with Value equal to DefaultValue.
        /// </summary>
        public IEnumerable<Setting> ToSettings()
        {
            return Keys.Select(
                key => new Setting(this[key])
                           {
                               Name = key,
                               DefaultValue = this[key].DefaultValue,
                               Value = this[key].DefaultValue
                           });
        }

        /// <summary>
        /// Looks up the name by ordinal, case-sensitive equality and returns the default only when
        /// T is exactly its runtime type. For example, a default stored as int and asked for as
        /// long gives 0. A missing name gives default(T), and an entry whose default is null
        /// throws.
        /// </summary>
        public T GetDefaultValue<T>(string settingName)
        {
            var key = Keys.FirstOrDefault(item => item.Equals(settingName));
            if (key != null && typeof(T) == this[key].DefaultValue.GetType())
            {
                return (T)this[key].DefaultValue;
            }

            return default(T);
        }
    }
}

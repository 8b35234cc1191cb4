/*
 * Setting metadata and named values. SettingInfo holds localisation ids, a default value, a UAC
 * flag and a page key; Setting extends it with a name and a value.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Settings
{
    [Serializable]
    public class Setting : SettingInfo
    {
        public Setting()
        {
        }

        /// <summary>
        /// Copies four metadata fields only: PageKey is not copied and stays null, and Name and
        /// Value stay unset.
        /// </summary>
        public Setting(SettingInfo settingInfo)
        {
            LocId = settingInfo.LocId;
            GroupLocId = settingInfo.GroupLocId;
            DefaultValue = settingInfo.DefaultValue;
            IsUacRequired = settingInfo.IsUacRequired;
        }

        /// <summary>
        /// Sets only Name and Value, leaving all metadata null or false.
        /// </summary>
        public Setting(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    [Serializable]
    public class SettingInfo
    {
        public string LocId { get; set; }
        public string GroupLocId { get; set; }
        public object DefaultValue { get; set; }
        public bool IsUacRequired { get; set; }
        public string PageKey { get; set; }
    }
}

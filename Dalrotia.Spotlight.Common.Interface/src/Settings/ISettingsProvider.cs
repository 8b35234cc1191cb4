using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Settings
{
    /// <summary>
    /// Base contract for settings providers.
    /// </summary>
    /// <remarks>
    /// Settings providers with same key must implement same functionality.
    /// </remarks>
    public interface ISettingsProvider
    {
        /// <summary>
        /// Returns value of setting. It's specializable. It tries to cast a value to corresponding setting type. If it casting fails it throws the exception.
        /// </summary>
        /// <typeparam name="T">is type of setting value to cast.</typeparam>
        /// <param name="name">name of setting to provide.</param>
        /// <returns>setting value.</returns>
        T GetSetting<T>(string name);

        /// <summary>
        /// Sets value of setting. It must cast value to corresponding setting type. If it casting fails it throws the exception.
        /// </summary>
        /// <typeparam name="T">is type of setting value to cast.</typeparam>
        /// <param name="name">name of setting to set.</param>
        /// <param name="value">value to set.</param>
        /// <returns>true if new value is setted. If new value is equal to old one it returns false.</returns>
        bool SetSetting<T>(string name, T value);

        /// <summary>
        /// Resets setting to default value.
        /// </summary>
        /// <typeparam name="T">is type of setting value to cast (returned result).</typeparam>
        /// <param name="name">name of setting to reset.</param>
        /// <returns>the default value of setting <paramref name="name"/>.</returns>
        T Reset<T>(string name);

        /// <summary>
        /// Gets collection of settings.
        /// </summary>
        /// <returns>collections of settings values.</returns>
        IEnumerable<Setting> GetSettingsCollection();

        /// <summary>
        /// Sets collection of settings.
        /// </summary>
        /// <param name="value">to set.</param>
        /// <returns>true if new value is set. If new value is equal to old one it returns false.</returns>
        bool SetSettingsCollection(IEnumerable<Setting> value);

        /// <summary>
        /// Occurs when any setting changes.
        /// </summary>
        event EventHandler<string[]> SettingsChanged;

        /// <summary>
        /// Gets key of settings provider (GUID).
        /// </summary>
        string Key { get; }
    }
}

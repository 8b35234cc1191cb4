/*
 * Exposes a read-only key-value storage as settings: the defaulted Read and ReadAll pass straight
 * to the storage. The Read without a default returns a Maybe instead. It picks a private static
 * helper by reflection, closes it over T and invokes it. Each helper calls the defaulted Read on
 * this instance with null as the default and converts the outcome with AsMaybe. The two helpers'
 * MethodInfo lookups are cached lazily in static fields, so the reflection search runs once per
 * process.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public class ReadOnlySettings : IReadOnlySettings, IReadOnlyGlobalSettings
    {
        private readonly IReadOnlyKeyValueStorage _storage;

        public ReadOnlySettings(IReadOnlyKeyValueStorage storage)
        {
            _storage = storage;
        }

        public T Read<T>(SettingsSections section, string entryName, T defaultValue)
        {
            return _storage.Read(section, entryName, defaultValue);
        }
        
        public Maybe<T> Read<T>(SettingsSections section, string entryName)
        {
            Type type = typeof(T);
            var target = GetTargetMethod(type);
            var method = target.MakeGenericMethod(type);
            // The target is null because the helpers are static; passing this as their settings
            // argument routes them back into the defaulted Read above.
            return (Maybe<T>)method.Invoke(null, new object[] { this, section, entryName });
        }

        public IEnumerable<RawSetting> ReadAll(SettingsSections section)
        {
            return _storage.ReadAll(section);
        }

        private static MethodInfo GetTargetMethod(Type targetType)
        {
            // Nullable<T> is refused because the value-type helper already reads T? itself; for
            // example T = int reaches ReadValueType<int>, which reads int? with a null default.
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                throw new InvalidOperationException("Reading Nullables is not supported.");
            }

            // Value and reference types need separate helpers because each must make null a valid
            // default, via T? or the class constraint.
            if (targetType.IsValueType)
            {
                return ReadValueTypeMethod.Value;
            }

            return ReadReferenceTypeMethod.Value;
        }

        private static Maybe<T> ReadValueType<T>(IReadOnlySettings settings, SettingsSections section, string key) where T : struct
        {
            return settings.Read<T?>(section, key, null).AsMaybe();
        }
        
        private static Maybe<T> ReadReferenceType<T>(IReadOnlySettings settings, SettingsSections section, string key) where T : class
        {
            return settings.Read<T>(section, key, null).AsMaybe();
        }

        private static readonly Lazy<MethodInfo> ReadValueTypeMethod =
            new Lazy<MethodInfo>(() => typeof(ReadOnlySettings).GetMethod(nameof(ReadValueType), BindingFlags.NonPublic | BindingFlags.Static));

        private static readonly Lazy<MethodInfo> ReadReferenceTypeMethod =
            new Lazy<MethodInfo>(() => typeof(ReadOnlySettings).GetMethod(nameof(ReadReferenceType), BindingFlags.NonPublic | BindingFlags.Static));
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Spotlight.Tests.UiCommon
{
    internal class FakeTranslator : ITranslator
    {
        public readonly Subject<Unit> Feed = new Subject<Unit>();

        public CultureInfo CurrentLanguage { get; set; } = new CultureInfo("en-US");
        public IObservable<Unit> LanguageChangeFeed => Feed;
        public string Translate(string key) => key;
        public string TranslateFormat(string key, params object[] args) => key;
        public string TranslatePlural(string key, long count) => key;
        public bool ContainsKey(string key) => true;
    }

    /// <summary>
    /// Answers every write with Result and the collection read with CollectionResult.
    /// </summary>
    internal class FakeSettingsService : ISettingsServiceClient
    {
        public EResponse Result = EResponse.Ok;
        public EResponse CollectionResult = EResponse.Ok;
        public Setting[] Collection = new Setting[0];
        public readonly List<(string Name, object Value, string Provider, bool Uac)> Writes = new List<(string, object, string, bool)>();

        public event EventHandler<SettingsChangedArgs> SettingsChanged;

        public DefaultResponse SetSetting<T>(SetSettingArgs<T> args)
        {
            Writes.Add((args.Name, args.Value, args.SettingsProviderKey, args.IsUacRequired));
            return new DefaultResponse(Result);
        }

        public GetSettingResponse<T> GetSetting<T>(GetSettingArgs args) => throw new NotSupportedException();
        public DefaultResponse SetSettingsCollection(SetSettingsCollectionArgs args) => throw new NotSupportedException();

        public GetSettingsCollectionResponse GetSettingsCollection(GetSettingsCollectionArgs args) =>
            new GetSettingsCollectionResponse { Response = CollectionResult, Value = Collection };

        public ResetSettingsResponse<T> Reset<T>(ResetSettingArgs args) => throw new NotSupportedException();
    }

    internal class FakeStorage : IKeyValueStorage
    {
        public bool Accepts = true;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public T Read<T>(SettingsSections section, string name, T defaultValue) =>
            Values.TryGetValue($"{section}/{name}", out var value) ? (T)value : defaultValue;

        public IEnumerable<RawSetting> ReadAll(SettingsSections section) => new RawSetting[0];

        public bool Write<T>(SettingsSections section, string name, T value)
        {
            if (Accepts)
                Values[$"{section}/{name}"] = value;
            return Accepts;
        }

        public bool Delete(SettingsSections section, string name) => Values.Remove($"{section}/{name}");
    }
}

/*
 * Keeps an in-memory copy of every weekly update counter and version field from an
 * IWeeklyUpdateStatsStorage. It loads all of them together on the first read and writes through to
 * the storage on every set. After that first load, reads never touch the storage, so changes made
 * through another instance or directly in the storage stay invisible until Refresh or Reset
 * reloads. Because the part is non-shared, each importer gets its own instance and its own cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Statistics
{
    [ExportEx(typeof(IWeeklyUpdateStatsCachedStorage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WeeklyUpdateStatsCachedStorage : IWeeklyUpdateStatsCachedStorage
    {
        /// <summary>
        /// Counter keys are the concatenated UpdaterType and Statistic names; the other keys are
        /// the four fixed property names.
        /// </summary>
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        private readonly IWeeklyUpdateStatsStorage _storage;

        public string OldVersion
        {
            get
            {
                return (string) Cache["OldVersion"];
            }
            set
            {
                Cache["OldVersion"] = value;
                _storage.OldVersion = value;
            }
        }

        public string NewVersion
        {
            get
            {
                return (string) Cache["NewVersion"];
            }
            set
            {
                Cache["NewVersion"] = value;
                _storage.NewVersion = value;
            }
        }

        public string AttemptedUpdateVersion
        {
            get
            {
                return (string) Cache["AttemptedUpdateVersion"];
            }
            set
            {
                Cache["AttemptedUpdateVersion"] = value;
                _storage.AttemptedUpdateVersion = value;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return (DateTime) Cache["StartDate"];
            }
            set
            {
                Cache["StartDate"] = value;
                _storage.StartDate = value;
            }
        }

        public WeeklyUpdateStatsCachedStorage(IWeeklyUpdateStatsStorage storage)
        {
            _storage = storage;
        }

        public int Get(UpdaterType updaterType, Statistic statistic)
        {
            // The key is built with the same name concatenation that Refresh uses when loading
            // each combination, and the boxed int is unboxed.
            return (int) Cache[$@"{updaterType}{statistic}"];
        }

        public void Set(UpdaterType updaterType, Statistic statistic, int value)
        {
            Cache[$@"{updaterType}{statistic}"] = value;

            _storage.Set(updaterType, statistic, value);
        }

        public void Delete(UpdaterType updaterType, Statistic statistic)
        {
            // Zero matches the registry-backed storage, whose Get returns 0 once a value is
            // deleted.
            Cache[$@"{updaterType}{statistic}"] = 0;

            _storage.Delete(updaterType, statistic);
        }

        public void Reset(bool rememberUpdateVersion)
        {
            // The storage is reset before reloading, so the cache picks up the values that Reset
            // rewrote, such as the new start date.
            _storage.Reset(rememberUpdateVersion);
            Refresh();
        }

        public void Refresh()
        {
            // Because the dictionary is emptied first, Add never meets an existing key. There is
            // one storage read per counter combination, plus four for the named fields.
            _cache.Clear();
            foreach (UpdaterType updaterType in Enum.GetValues(typeof(UpdaterType)))
            {
                foreach (Statistic statistic in Enum.GetValues(typeof(Statistic)))
                {
                    _cache.Add($@"{updaterType}{statistic}", _storage.Get(updaterType, statistic));
                }
            }
            _cache["StartDate"]             = _storage.StartDate;
            _cache["OldVersion"]            = _storage.OldVersion;
            _cache["NewVersion"]            = _storage.NewVersion;
            _cache["AttemptedUpdateVersion"]= _storage.AttemptedUpdateVersion;
        }

        private Dictionary<string, object> Cache
        {
            get
            {
                // Refresh always adds the four named entries, so the count is zero only before the
                // first load.
                if(_cache.Count == 0)
                {
                    Refresh();
                }
                return _cache;
            }
        }
    }
}

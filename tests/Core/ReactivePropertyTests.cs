using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Reactive.DynamicDataEx;
using DynamicData;
using Xunit;

namespace Spotlight.Tests.Core
{
    public class ReactivePropertyTests
    {
        [Fact]
        public void UpdateableProperty_GivesCurrentValueAtOnce_ThenOnlyChanges()
        {
            var property = new UpdatableObservableProperty<int>(0);
            var seen = new List<int>();
            property.Subscribe(seen.Add);

            property.Update(1);
            property.Update(1);
            property.Update(2);

            Assert.Equal(new[] { 0, 1, 2 }, seen);
            Assert.Equal(2, property.Value);
        }

        [Fact]
        public void ToProperty_FollowsSourceFromInitialValue_UntilDisposed()
        {
            var source = new Subject<string>();
            var property = source.ToProperty("stored");
            var changes = new List<string>();
            property.SkipCurrentValue().Subscribe(changes.Add);

            Assert.Equal("stored", property.Value);
            source.OnNext("stored");
            source.OnNext("fresh");
            Assert.Equal(new[] { "fresh" }, changes);
            Assert.Equal("fresh", property.Value);

            property.Dispose();
            Assert.False(source.HasObservers);
        }

        [Fact]
        public void ToProperty_PassesSourceErrorToSubscribers()
        {
            var source = new Subject<int>();
            var property = source.ToProperty();
            Exception received = null;
            property.Subscribe(_ => { }, e => received = e);

            var error = new InvalidOperationException("host gone");
            source.OnError(error);

            Assert.Same(error, received);
        }

        [Fact]
        public void CombineLatestMany_RecombinesOnItemChangeAndCacheChange()
        {
            var first = new UpdatableObservableProperty<int>(1);
            var second = new UpdatableObservableProperty<int>(2);
            var cache = new SourceCache<IReactiveProperty<int>, int>(p => p.GetHashCode());
            var seen = new List<int[]>();
            cache.Connect().CombineLatestMany(p => p).Subscribe(v => seen.Add(v.ToArray()));

            cache.AddOrUpdate(first);
            cache.AddOrUpdate(second);
            second.Update(5);
            cache.Clear();

            Assert.Equal(new[] { 1 }, seen[0]);
            Assert.Equal(new[] { 1, 5 }, Sorted(seen[seen.Count - 2]));
            Assert.Empty(seen[seen.Count - 1]);
        }

        private enum Sample
        {
            [Description("Spotlight Button Click")]
            Described,
            Plain
        }

        [Fact]
        public void EnumValues_ParseMemberNamesOnly_AndDescribeByAttribute()
        {
            Assert.Equal(Sample.Plain, EnumValues.Parse<Sample>("Plain"));
            Assert.False(EnumValues.TryParse<Sample>("plain", out _));
            Assert.False(EnumValues.TryParse<Sample>("1").HasValue());
            Assert.Throws<ArgumentException>(() => EnumValues.Parse<Sample>(null));

            Assert.Equal("Spotlight Button Click", Sample.Described.GetDescription());
            Assert.Equal("Plain", Sample.Plain.GetDescription());
            Assert.Equal("Error event", EnumValues.GetDescription(Sample.Plain, "Error event"));
        }

        private static int[] Sorted(int[] values)
        {
            Array.Sort(values);
            return values;
        }
    }
}

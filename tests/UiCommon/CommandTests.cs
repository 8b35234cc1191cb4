using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Commands;
using Xunit;

namespace Spotlight.Tests.UiCommon
{
    public class CommandTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        [Fact]
        public void InvokeOnceDelegateCommand_IgnoresAnExecuteWhileItsActionRuns_AndRunsAgainAfterwards()
        {
            var runs = 0;
            ICommand command = null;
            command = new InvokeOnceDelegateCommand<string>(_ =>
            {
                runs++;
                command.Execute("again");
            });

            command.Execute("first");
            Assert.Equal(1, runs);

            command.Execute("second");
            Assert.Equal(2, runs);
        }

        [Fact]
        public void InvokeOnceAsyncCommand_StartsOneTaskAtATime()
        {
            var runs = 0;
            var gate = new TaskCompletionSource<bool>();
            ICommand command = new InvokeOnceAsyncCommand(new TaskRunner(), () =>
            {
                Interlocked.Increment(ref runs);
                return Volatile.Read(ref gate).Task;
            });

            command.Execute(null);
            command.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref runs) == 1, Timeout));

            // The second run waits on a gate that stays shut, so no third one can start.
            var first = gate;
            Volatile.Write(ref gate, new TaskCompletionSource<bool>());
            first.SetResult(true);
            Assert.True(SpinWait.SpinUntil(() =>
            {
                if (Volatile.Read(ref runs) < 2)
                    command.Execute(null);
                return Volatile.Read(ref runs) == 2;
            }, Timeout));
            gate.SetResult(true);
        }

        [Fact]
        public void TrackedCommand_TracksBeforeTheWrappedCommandRuns_AndAsksItWhetherItCanExecute()
        {
            var calls = new List<string>();
            var canRun = false;
            var wrapped = new DelegateCommand(() => calls.Add("run"), () => canRun);
            var command = TrackedCommand.Create(() => calls.Add("track"), wrapped);

            Assert.False(command.CanExecute(null));
            canRun = true;
            Assert.True(command.CanExecute(null));

            command.Execute(null);
            Assert.Equal(new[] { "track", "run" }, calls);

            var asyncRuns = 0;
            TrackedCommand.CreateAsync(() => calls.Add("track"), () =>
            {
                asyncRuns++;
                return Task.CompletedTask;
            }).Execute(null);
            Assert.Equal(1, asyncRuns);
        }

        [Fact]
        public void ViewModel_KeepsTheFirstCommandPerKey_NamesItsTrackingKey_AndRefreshesTextOnLanguageChange()
        {
            var translator = new FakeTranslator();
            var settings = new SettingsViewModel(translator);
            var first = 0;
            var second = 0;

            var command = settings.GetCommand("Save", () => first++);
            Assert.Same(command, settings.GetCommand("Save", () => second++));
            command.Execute(null);
            Assert.Equal((1, 0), (first, second));

            Assert.Equal("Settings", settings.TrackingKey.ValueOrDefault());
            Assert.False(new MainPageViewModel(translator).TrackingKey.HasValue());

            var changed = new List<string>();
            settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            translator.Feed.OnNext(default);
            Assert.Equal(new[] { "Title" }, changed);
        }

        private class SettingsViewModel : ViewModel
        {
            public SettingsViewModel(FakeTranslator translator) : base(null, translator)
            {
                LanguageDependentProperties.Add("Title");
            }

            public Maybe<string> TrackingKey => GetTrackingKey();
        }

        private class MainPageViewModel : ViewModel
        {
            public MainPageViewModel(FakeTranslator translator) : base(null, translator)
            {
            }

            public Maybe<string> TrackingKey => GetTrackingKey();
        }
    }
}

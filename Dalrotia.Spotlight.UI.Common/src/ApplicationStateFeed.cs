using System;
using System.Linq;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.UI.Common
{
    /// <summary>
    /// The application starts hidden when its command line asks for StartHidden, and becomes
    /// visible once SetToVisible is called; subscribers get the current state first.
    /// </summary>
    public sealed class ApplicationStateFeed : IApplicationStateFeed, IApplicationState, IDisposable
    {
        private readonly BehaviorSubject<ApplicationState> _state;

        public ApplicationStateFeed(IEnvironment environment)
        {
            var startHidden = environment.GetCommandLineArgs()
                                         .Any(arg => string.Equals(arg, $"/{CommandLineActionId.StartHidden}", StringComparison.OrdinalIgnoreCase));
            _state = new BehaviorSubject<ApplicationState>(startHidden ? ApplicationState.Hidden : ApplicationState.Normal);
        }

        public ApplicationState CurrentState => _state.Value;

        public void SetToVisible()
        {
            if (_state.Value != ApplicationState.Normal)
            {
                _state.OnNext(ApplicationState.Normal);
            }
        }

        public IDisposable Subscribe(IObserver<ApplicationState> observer) => _state.Subscribe(observer);

        public void Dispose() => _state.Dispose();
    }
}

/*
 * Base class for view models. Services come from a static container, which InitViewModel must set
 * before any view model is built with the parameterless constructor or fetched through
 * GetViewModel. Commands are cached by key, so bindings keep getting the same instance.
 * Subscriptions are gathered and released together in Dispose. A language change raises
 * PropertyChanged for every name listed in LanguageDependentProperties. Hiding and showing a view
 * trim the working set when a trim service exists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Configuration;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.Url.Serialization;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIocAttributes;
using Prism.Commands;
using Serilog;
using System.Reactive.Disposables;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    public abstract class ViewModel : NotifyPropertyChangedBase, IViewModelEvents
    {
        /// <summary>
        /// Stays null when no trim service is passed and none is registered, which is why each use
        /// goes through ?.
        /// </summary>
        private readonly IClientWorkingSetTrimService _trimService;

        /// <summary>
        /// The first command stored for a key wins. A later call with the same key returns the
        /// cached command and ignores the new one.
        /// </summary>
        private readonly ConcurrentDictionary<string, DelegateCommandBase> _commands =
            new ConcurrentDictionary<string, DelegateCommandBase>();

        /// <summary>
        /// Holds the subscriptions added by RegisterDisposable, including the language
        /// subscription, so that Dispose releases them all at once.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>
        /// Derived classes add property names here. OnLanguageChanged raises each one again.
        /// </summary>
        protected List<string> LanguageDependentProperties { get; } = new List<string>();

        /// <summary>
        /// Shared by all view models. Until InitViewModel runs it is null, and the ?. resolves
        /// below give null services.
        /// </summary>
        protected static IContainer Container { get; private set; }

        /// <summary>
        /// For view models built without their services: the telemetry client and the translator
        /// come from the static container.
        /// </summary>
        protected ViewModel()
            : this(null, Container?.Resolve<ITranslator>())
        {
        }

        /// <summary>
        /// Telemetry falls back to the container, but the translator does not. A null translator
        /// means there is no language subscription. The dispatcher always comes from the container.
        /// </summary>
        protected ViewModel(ITelemetryServiceClient telemetryService, ITranslator translator,
            IClientWorkingSetTrimService trimService = null)
        {
            Logger = LoggerFactory.GetLogger(GetType());
            TelemetryService = telemetryService ?? Container?.Resolve<ITelemetryServiceClient>();
            Translation = translator;
            UiThreadDispatcher = Container?.Resolve<IUiThreadDispatcher>();

            if (translator != null)
                RegisterDisposable(
                    translator.LanguageChangeFeed.Subscribe(_ => { OnLanguageChanged(); }));

            if (trimService != null)
            {
                _trimService = trimService;
            }
            else if (Container?.IsRegistered(typeof(IClientWorkingSetTrimService)) == true)
            {
                _trimService = Container.Resolve<IClientWorkingSetTrimService>();
            }
        }

        protected ITelemetryServiceClient TelemetryService { get; }

        protected ILogger Logger { get; }

        protected ITranslator Translation { get; }
        protected IUiThreadDispatcher UiThreadDispatcher { get; }

        public static void InitViewModel(IContainer container)
        {
            Container = container;
        }

        public System.Windows.Input.ICommand GetCommand(string commandKey, DelegateCommandBase command)
        {
            Guard.NotNullOrEmpty(commandKey, nameof(commandKey));

            // Example: GetCommand("Save", A) followed by GetCommand("Save", B) returns the command
            // built for A both times.
            return _commands.GetOrAdd(commandKey, command);
        }

        public System.Windows.Input.ICommand GetCommand(string commandKey, Action executeMethod)
        {
            return GetCommand(commandKey, new InvokeOnceDelegateCommand(executeMethod));
        }

        /// <summary>
        /// Keyed by the name of the calling member, the command property itself.
        /// </summary>
        public System.Windows.Input.ICommand GetCommand(Action executeMethod, [System.Runtime.CompilerServices.CallerMemberName] string commandKey = null)
        {
            // Example: called from a SaveCommand property getter, the key is "SaveCommand".
            return GetCommand(commandKey, executeMethod);
        }

        public System.Windows.Input.ICommand GetCommand(string commandKey, Action executeMethod,
            Func<bool> canExecuteMethod)
        {
            return GetCommand(commandKey, new InvokeOnceDelegateCommand(executeMethod, canExecuteMethod));
        }

        public System.Windows.Input.ICommand GetCommand<T>(string commandKey, Action<T> executeMethod)
        {
            return GetCommand(commandKey, new InvokeOnceDelegateCommand<T>(executeMethod));
        }

        public System.Windows.Input.ICommand GetCommand<T>(string commandKey, Action<T> executeMethod,
            Func<T, bool> canExecuteMethod)
        {
            return GetCommand(commandKey, new InvokeOnceDelegateCommand<T>(executeMethod, canExecuteMethod));
        }

        public event HidingCompleteHandler HidingComplete;

        /// <summary>
        /// HidingComplete is raised before the trim. An override that skips this base call does not
        /// raise the event.
        /// </summary>
        public virtual void OnStartHidingView(object newViewModel)
        {
            HidingViewComplete(newViewModel);
            _trimService?.ManualTrim();
        }

        public virtual void OnShowView(object previousViewModel)
        {
        }

        public virtual void OnViewIsShown()
        {
            _trimService?.ManualTrim();
        }

        /// <summary>
        /// Shutdown counts as hiding with no next view model, so HidingComplete gets null.
        /// </summary>
        public virtual void OnShutdown()
        {
            OnStartHidingView(null);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void RegisterDisposable(params IDisposable[] disposables)
        {
            _disposable.AddRange(disposables);
        }

        /// <summary>
        /// CompositeDisposable.Remove also disposes the removed item.
        /// </summary>
        protected void RemoveDisposable(IDisposable item)
        {
            _disposable.Remove(item);
        }

        /// <summary>
        /// The subscriptions are released only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposable.Dispose();
        }

        protected virtual Maybe<string> GetTrackingKey()
        {
            var result = GetType().Name;

            // Example: "SettingsViewModel" gives "Settings". "MainPageViewModel" gives "MainPage",
            // which returns None.
            if (result.EndsWith("ViewModel")) result = result.Substring(0, result.Length - "ViewModel".Length);

            return result.Equals("MainPage") ? Maybe<string>.None : result;
        }

        protected void HidingViewComplete(object newViewModel)
        {
            // A next view model that does not implement IViewModelEvents reaches the handlers as
            // null.
            HidingComplete?.Invoke(newViewModel as IViewModelEvents, this);
        }

        protected static T GetViewModel<T>() where T : IViewModelEvents
        {
            if (Container == null)
            {
                // Thrown when InitViewModel has not run yet.
                throw new InvalidOperationException("Can't resolve from unset Container");
            }

            return Container.Resolve<T>();
        }

        protected static string GetViewModelShortName(string viewModelName)
        {
            if (string.IsNullOrEmpty(viewModelName))
                return string.Empty;

            // Example: "A.B.CViewModel" gives "CViewModel". A name without a dot is returned
            // unchanged, and null or empty gives "".
            return !viewModelName.Contains('.') ? viewModelName : viewModelName.Substring(viewModelName.LastIndexOf('.') + 1);
        }


        protected virtual void OnLanguageChanged()
        {
            LanguageDependentProperties.ForEach(RaisePropertyChanged);
        }
    }
}

/*
 * Wraps page switching and shutdown in observables that wait for the outgoing view model to finish
 * hiding before they emit. A FrameworkElement argument is first unwrapped to its DataContext. If
 * the result implements IViewModelEvents, the work hooks HidingComplete and starts hiding;
 * otherwise it completes at once. The work runs on each subscription. Disposal is a no-op, so
 * unsubscribing does not detach a pending handler.
 */
using System;
using System.Windows;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Shell;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    [ExportEx(typeof(IViewModelEventsAdapter))]
    internal sealed class ViewModelEventsAdapter : IViewModelEventsAdapter
    {
        private readonly IViewResolver _viewResolver;

        public ViewModelEventsAdapter(IViewResolver viewResolver)
        {
            _viewResolver = viewResolver;
        }

        /// <summary>
        /// Emits the resolved view for newPage, or newPage itself when the resolver returns null,
        /// then completes.
        /// </summary>
        public IObservable<object> SwitchActivePage(IViewModel newPage, object oldPage)
        {
            return Observable.Create<object>(o =>
                {
                    if (oldPage is FrameworkElement frameworkElement)
                    {
                        oldPage = frameworkElement.DataContext;
                    }

                    if (oldPage is IViewModelEvents oldViewModel)
                    {
                        // The handler removes itself, so it reacts to only one HidingComplete
                        // event.
                        void OnHidingComplete(IViewModelEvents newVm, IViewModelEvents oldVm)
                        {
                            oldVm.HidingComplete -= OnHidingComplete;
                            OnComplete();
                        }

                        // The handler is attached before hiding starts, so a HidingComplete raised
                        // synchronously inside OnStartHidingView is not missed.
                        oldViewModel.HidingComplete += OnHidingComplete;
                        oldViewModel.OnStartHidingView(newPage);
                    }
                    else
                    {
                        OnComplete();
                    }

                    return Disposable.Empty;

                    void OnComplete()
                    {
                        object view = _viewResolver.GetView(newPage);

                        (newPage as IViewModelEvents)?.OnShowView(oldPage);

                        o.OnNext(view ?? newPage);
                        o.OnCompleted();
                    }
                }
            );
        }
        
        /// <summary>
        /// Follows the same hook-then-start pattern, with OnShutdown as the trigger, and emits a
        /// single Unit.
        /// </summary>
        public IObservable<Unit> Shutdown(object currentPage)
        {
            return Observable.Create<Unit>
            (o =>
                {
                    if (currentPage is FrameworkElement frameworkElement)
                    {
                        currentPage = frameworkElement.DataContext;
                    }

                    if (currentPage is IViewModelEvents vm)
                    {
                        void OnHidingComplete(IViewModelEvents x, IViewModelEvents y)
                        {
                            vm.HidingComplete -= OnHidingComplete;

                            OnComplete();
                        }

                        vm.HidingComplete += OnHidingComplete;

                        vm.OnShutdown();
                    }
                    else
                    {
                        OnComplete();
                    }

                    return Disposable.Empty;

                    void OnComplete()
                    {
                        o.OnNext(Unit.Default);
                        o.OnCompleted();
                    }
                }
            );
        }
    }
}

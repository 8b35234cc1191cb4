/*
 * View model base that ties the lifetime of subscriptions and child objects to its own: everything
 * passed to AddAnchor or AddAnchors is disposed together by Dispose.
 */
using Prism.Mvvm;

using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    public abstract class DisposableViewModel : BindableBase, IViewModel, IDisposable
    {
        private readonly CompositeDisposable _anchors = new CompositeDisposable();

        public void Dispose() => _anchors.Dispose();

        protected IDisposable AddAnchor(IDisposable anchor)
        {
            _anchors.Add(anchor);
            return anchor;
        }

        /// <summary>
        /// The cast selects the IEnumerable overload; without it the call would bind back to this
        /// params overload and recurse.
        /// </summary>
        protected void AddAnchors(params IDisposable[] anchors) => AddAnchors((IEnumerable<IDisposable>)anchors);

        protected void AddAnchors(IEnumerable<IDisposable> anchors)
        {
            foreach (var anchor in anchors)
            {
                _anchors.Add(anchor);
            }
        }
    }
}

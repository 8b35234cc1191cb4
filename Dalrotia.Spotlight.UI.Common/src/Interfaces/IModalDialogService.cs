using System;
using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    /// <summary>
    /// Shows and closes modal dialogs identified by view-model type, either synchronously or
    /// asynchronously. The current modal window is exposed as a Maybe, and Closed is raised when a
    /// dialog closes.
    /// </summary>
    public interface IModalDialogService
    {
        Maybe<IModalWindow> Current { get; }

        event EventHandler<ModalClosedEventArgs> Closed;

        void Show<TViewModel>();

        Task ShowAsync<TViewModel>();

        void Close<TViewModel>();

        Task CloseAsync<TViewModel>();

        void CloseAll();
    }
}

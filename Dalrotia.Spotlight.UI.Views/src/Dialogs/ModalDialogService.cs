/*
 * Opens modal windows by view-model type and keeps one lazily built window per view key. Show
 * brings up the overlay and creates the window on first use. Close and CloseAll close windows
 * through that map. Each window's Closed event runs RemoveModal, which drops the entry, clears
 * Current, hides the overlay and raises Closed with the view-model type. The async variants
 * dispatch the same calls to the UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
	[ExportEx(typeof(IModalDialogService), IfAlreadyExported.AppendNotKeyed)]
	public class ModalDialogService : IModalDialogService
	{
		/// <summary>
		/// Keyed by the resolver's view key. Each value pairs the view-model type, reported on
		/// close, with its window.
		/// </summary>
		private readonly ConcurrentDictionary<string, (Type modalType, Lazy<IModalWindow> modal)> _modals;
		private readonly Common.Navigation.IViewResolver _viewResolver;
		private readonly IUiThreadDispatcher _uiThreadDispatcher;
		private readonly IOverlayModel _overlay;
		private readonly IContainer _container;
		private IModalWindow _current;

		public ModalDialogService(IContainer container, Common.Navigation.IViewResolver viewResolver,
								  IUiThreadDispatcher uiThreadDispatcher, IOverlayModel overlay)
		{
			_modals = new ConcurrentDictionary<string, (Type modalType, Lazy<IModalWindow> modal)>();
			_container = container;
			_viewResolver = viewResolver;
			_uiThreadDispatcher = uiThreadDispatcher;
			_overlay = overlay;
		}

		public Functional.Maybe<IModalWindow> Current => _current.AsMaybe();

		public void Show<TViewModel>()
		{
			_overlay.Show();

			(Type modalType, Lazy<IModalWindow> modal) = _modals.GetOrAdd(_viewResolver.GetViewKey<TViewModel>(),
															 (string key) =>
															 {
																 return (typeof(TViewModel), AddModal(key));
															 });

			// Reading Value builds and shows the window only once per key. A second Show while the
			// window is open finds the same entry and shows nothing new, though the overlay is
			// shown again.
			_ = modal.Value;
		}

		public async Task ShowAsync<TViewModel>()
		{
			// When the dispatcher yields no operation, a faulted task is returned, so awaiting
			// callers get the exception.
			await _uiThreadDispatcher.InvokeAsync(Show<TViewModel>).Match(dispatcherOperation => dispatcherOperation.Task,
																		() => Task.FromException(
																			new Exception(
																				"Failed to execute on the UI thread")));
		}

		public void Close<TViewModel>()
		{
			string modalViewKey = _viewResolver.GetViewKey<TViewModel>();
			if (_modals.TryGetValue(modalViewKey, out (Type modalType, Lazy<IModalWindow> modal) modalDetails))
			{
				// Keys with no entry, such as a modal that was never shown or is already closed,
				// are skipped silently.
				modalDetails.modal.Value.Close();
			}
		}

		public async Task CloseAsync<TViewModel>()
		{
			await _uiThreadDispatcher.InvokeAsync(Close<TViewModel>).Match(dispatcherOperation => dispatcherOperation.Task,
																		() => Task.FromException(
																			new Exception(
																				"Failed to execute on the UI thread")));
		}

		public void CloseAll()
		{
			_modals.Values.ForEach(modalWindow => { modalWindow.modal.Value.Close(); });
		}

		private Lazy<IModalWindow> AddModal(string viewKey)
		{
			// The window is resolved from the container, filled with the view and shown. A
			// UserControl passes its own Height and Width, and other content passes 0 for both.
			var modal = new Lazy<IModalWindow>(() =>
			{
				IModalWindow modalWindow = _container.Resolve<IModalWindow>();

				var content = _viewResolver.GetView(viewKey);
				if (content is UserControl u)
				{
					modalWindow.SetContent(content, u.Height, u.Width);
				}
				else
				{
					modalWindow.SetContent(content, 0, 0);
				}

				modalWindow.Closed += RemoveModal;
				modalWindow.Show();

				_current = modalWindow;
				return modalWindow;
			});

			return modal;
		}

		private void RemoveModal(object sender, EventArgs args)
		{
			var modal = (IModalWindow)sender;
			// The key is found by comparing each entry's window to the sender. If no entry matches
			// or it was already removed, nothing happens, so a second Closed does not hide the
			// overlay twice.
			var key = _modals.FirstOrDefault(x => x.Value.Item2.Value == modal).Key;
			if (key == null || !_modals.TryRemove(key, out var modalViewModel))
			{
				return;
			}

			_current = null;
			_overlay.Hide();
			modalViewModel.modal.Value.Closed -= RemoveModal;

			// Raised last, after the entry is removed and the overlay hidden.
			Closed?.Invoke(this, new ModalClosedEventArgs(modalViewModel.modalType));
		}

		public event EventHandler<ModalClosedEventArgs> Closed;
	}
}

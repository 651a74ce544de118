/*
 * Reacts to the front's cafe session opening and closing notifications by calling the communicator
 * client's OpenZReport or CloseZReport. On success it shows a 20-second notification; on failure
 * it shows an error message and writes a log entry. Both subscriptions go into the
 * CompositeDisposable passed in, and this handler disposes that same composite.
 */
using System;
using System.Reactive.Disposables;
using Ninject;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;
using UniversalCommunicatorPlugin.App.Helpers;
using UniversalCommunicatorPlugin.App.Models;
using UniversalCommunicatorPlugin.App.Wpf.Views;
using Plugin.Extension;
using Serilog;

namespace UniversalCommunicatorPlugin.App.Handlers
{
	internal class CafeSessionHandler : IDisposable
	{
		private bool disposedValue;
		private CompositeDisposable _disposable;
		private readonly IUniversalCommunicatorClient _client;
		private readonly ILogger _logger;

		public CafeSessionHandler(CompositeDisposable compositeDisposable, ILogger logger)
		{
			_disposable = compositeDisposable;
			// The client is resolved from the Ninject container during construction, so it must be
			// registered before this handler is created.
			_client = Plugin.Extension.ServiceProvider.Container.Get<IUniversalCommunicatorClient>();
			_logger = logger;
			// Because the subscriptions are made in the constructor, events are handled from
			// construction onward, and they last until the shared composite is disposed.
			PluginContext.Notifications.CafeSessionOpening.Subscribe(OpenSession).DisposeWith(_disposable);
			PluginContext.Notifications.CafeSessionClosing.Subscribe(CloseSession).DisposeWith(_disposable);
		}

		private void CloseSession((Resto.Front.Api.IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager) obj)
		{
			if (_client.CloseZReport())
			{
				PluginContext.Operations.AddNotificationMessage("Смена успешно закрыта", nameof(UniversalCommunicatorPlugin), TimeSpan.FromSeconds(20));
			}
			else
			{
				PluginContext.Operations.AddErrorMessage("Произошел сбой при закрытии смены", nameof(UniversalCommunicatorPlugin), TimeSpan.FromSeconds(20));
				_logger.Error("Произошел сбой при закрытии смены");
			}
		}

		private void OpenSession((Resto.Front.Api.IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager) obj)
		{
			if (_client.OpenZReport())
			{
				PluginContext.Operations.AddNotificationMessage("Смена успешно открыта", nameof(UniversalCommunicatorPlugin), TimeSpan.FromSeconds(20));
			}
			else
			{
				PluginContext.Operations.AddErrorMessage("Произошел сбой при открытии смены", nameof(UniversalCommunicatorPlugin), TimeSpan.FromSeconds(20));
				_logger.Error("Произошел сбой при открытии смены");
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// This disposes the whole composite, including anything else the caller added
					// to it, not only this handler's two subscriptions.
					_disposable?.Dispose();
				}
				disposedValue = true;
			}
		}
		~CafeSessionHandler()
		{
			// On the finalizer path only the flag is set, because disposing is false; the
			// composite is not touched from the finalizer thread.
			Dispose(disposing: false);
		}
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}

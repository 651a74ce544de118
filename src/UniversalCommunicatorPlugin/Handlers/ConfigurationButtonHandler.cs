/*
 * Adds a plugins-menu button that opens the configuration dialog on the WPF UI thread and logs any
 * exception raised while doing so. The button's registration is tied to the CompositeDisposable
 * passed in, not to this class's Dispose.
 */
using Plugin.Extension;
using Resto.Front.Api;
using System;
using System.Reactive.Disposables;
using System.Windows;
using UniversalCommunicatorPlugin.App.Wpf.Views;
using Serilog;

namespace UniversalCommunicatorPlugin.App.Handlers
{
	internal class ConfigurationButtonHandler : IDisposable
	{
		private readonly ILogger _logger;
		public ConfigurationButtonHandler(CompositeDisposable disposables, ILogger logger)
		{
			PluginContext.Operations.AddButtonToPluginsMenu("Конфигурация Universal Communicator", ShowConfigurationView).DisposeWith(disposables);
			_logger = logger;
		}

		private void ShowConfigurationView((Resto.Front.Api.UI.IViewManager viewManager, IReceiptPrinter receiptPrinter) arg)
		{
			try
			{
				// Invoke runs the delegate synchronously on the dispatcher thread, and ShowDialog
				// blocks until the dialog closes, so exceptions from inside reach the catch below.
				Application.Current.Dispatcher.Invoke(delegate
				{
					var manager = ConfigurationView.Generator(arg.viewManager);
					manager.ShowDialog();
				});
			}
			catch(Exception e)
			{
				_logger.Error(e, e.Message);
			}
		}

		public void Dispose()
		{
		}
	}
}

/*
 * Registers the plugin's services in the dependency container, then hands the container to
 * PluginContext, which resolves them into static properties. Next it adds the handler operations
 * to the disposable collection passed in, and makes sure a WPF dispatcher is running. Registration
 * has to come before PluginContext.Initializing, and the handlers come after it. Disposing
 * releases that collection, which also holds the handlers.
 */
namespace UniversalCommunicatorPlugin
{
  using System;
  using System.Reactive.Disposables;
  using System.Threading;
  using App.Handlers;
  using App.Helpers;
  using Awesome.Iiko.ViewSession;
  using Awesome.Iiko.ViewSession.Enums;
  using Clients.Ixtano.Clients;
  using Clients.Ixtano.Interfaces;
  using Clients.Ixtano.Models;
  using LazyCache;
  using Ninject;
  using Plugin.Extension;
  using UniversalCommunicatorClientLibrary;
  using UniversalCommunicatorClientLibrary.Interfaces;
  using UniversalCommunicatorClientLibrary.Models;

  /// <summary>
  /// Класс инициализации плагина
  /// </summary>
  public class InitPlugin : IDisposable
  {
    /// <summary>
    /// Коллекция подписки команд
    /// </summary>
    private readonly CompositeDisposable _disposables;

    /// <summary>
    /// Для обнаружения избыточных вызовов
    /// </summary>
    private bool disposedValue;

    public InitPlugin(CompositeDisposable disposables)
    {
      _disposables = disposables;

      ServiceProvider
        .AddDependency<IUniversalCommunicatorClient, UniversalCommunicatorClient>();

      ServiceProvider
        .AddDependency(x => new CachingService() as IAppCache);

      // The config is resolved through the shared cache under a fixed key. Load runs on a cache
      // miss, and later resolutions reuse the cached object until its five-minute entry expires.
      ServiceProvider
        .AddDependency<IIxtanoConfig>(
          x => ServiceProvider.Container.Get<IAppCache>()
            .GetOrAdd(nameof(IxtanoConfig), IxtanoConfigHelper.Load, TimeSpan.FromMinutes(5)));

      ServiceProvider
        .AddDependency<IUniversalCommutatorConfig>(
          x => ServiceProvider.Container.Get<IAppCache>()
            .GetOrAdd(nameof(UniversalCommutatorConfig), UniversalCommunicatorConfigHelper.Load,
              TimeSpan.FromMinutes(5)));

      ServiceProvider
        .AddDependency<IMenuItemsClient, MenuItemsClient>();

      ServiceProvider
        .AddDependency<IOrganizationClient, OrganizationClient>();

      ServiceProvider
        .AddDependency(x => new ViewSession(default(ProcessAttachingType)) as IViewSession);

      ServiceProvider
        .AddInScope<IOrderConverter, OrderConverter>();

      // This call has to follow every registration above, because it resolves those services. It
      // throws if no operation service can be resolved.
      PluginContext.Initializing(ServiceProvider.Container);

      // PluginContext.Logger is set only by the Initializing call above, so these lines must stay
      // after it.
      _disposables.AddOperation<CafeSessionHandler>(PluginContext.Logger);
      _disposables.AddOperation<PrintChequeHandler>(PluginContext.Logger);
      _disposables.AddOperation<ManualSendSaleChequeHandler>(PluginContext.Logger);
      _disposables.AddOperation<ConfigurationButtonHandler>(PluginContext.Logger);

      InitializeUiDispatcher();

      PluginContext.Logger.Information("Плагин UniversalCommunicatorPlugin был успешно инициализирован");
    }

    /// <summary>
    /// Инициализация диспетчера UI, если его нет
    /// </summary>
    private static void InitializeUiDispatcher()
    {
      // Диспетчер возможно уже создан хостом (в случае отображения фро-кассира)
      if (System.Windows.Application.Current != null)
        return;

      // The constructor blocks on this signal, which the new thread sets from Startup. It
      // therefore returns only once the new application's dispatcher is running.
      using (var uiThreadStartedSignal = new ManualResetEvent(false))
      {
        var thread = new Thread(() =>
        {
          // OnExplicitShutdown keeps the application and its thread alive when its windows close.
          var app = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
          System.Windows.StartupEventHandler onStartup = null;
          onStartup = (sender, e) =>
          {
            uiThreadStartedSignal.Set();
            // The handler detaches itself after its first run, so the signal, which is disposed
            // once WaitOne returns, is not touched again.
            app.Startup -= onStartup;
          };
          app.Startup += onStartup;
          app.Run();
        });

        // WPF needs a single-threaded apartment for its UI objects.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        uiThreadStartedSignal.WaitOne();
      }
    }

    /// <summary>
    /// Устанавливает значение, свидетельствующее о том,
    /// что объект был высвобожден
    /// </summary>
    /// <param name="disposing">Указывает будет ли объект высвобожден</param>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          _disposables?.Dispose();
        }

        disposedValue = true;
      }
      // This message is logged on every call, including repeated calls and the finalizer path.
      PluginContext.Logger.Information("Виджет плагина отмены был успешно выгружен");
    }

    ~InitPlugin()
    {
      // On the finalizer path only the flag is set. The disposable collection is left alone,
      // because managed objects may already have been finalized.
      Dispose(false);
    }

    /// <summary>
    /// Метод освобождения ресурсов
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}

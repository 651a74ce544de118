// ReSharper disable once CheckNamespace
namespace UniversalCommunicatorPlugin
{
  using System;
  using Awesome.Iiko.ViewSession;
  using LazyCache;
  using Ninject;
  using Resto.Front.Api;
  using Resto.Front.Api.Data.Security;
  using Serilog;

  /// <summary>
  /// Контекст плагина.
  /// Предоставляет доступ к обеспечивающему плагин сервису (Context локатору).
  /// Описан как внутренний (internal) класс, 
  /// доступный только в пределах структурной единицы (сборки, библиотеки dll).
  /// </summary>
  internal static class PluginContext
  {
    public static IOperationService Operations { get; private set; }

    public static INotificationService Notifications { get; private set; }

    public static ICredentials Credentials { get; private set; }

    public static ILogger Logger { get; private set; }

    public static ILicensingService LicensingServices { get; private set; }

    public static IPluginIntegrationService IntegrationService { get; private set; }

    public static IKernel Container { get; private set; }

    public static IAppCache AppCache { get; private set; }

    public static IViewSession ViewSession { get; private set; }

    /// <summary>
    /// Инициализация плагина
    /// </summary>
    /// <param name="container">
    /// Контейнер зависимостей,
    /// созданный в библиотеке Plugin.Extension
    /// </param>
    public static void Initializing(this IKernel container)
    {
      if (container is null) throw new NullReferenceException(nameof(container));

      Operations = container.TryGet<IOperationService>() ?? throw new ArgumentNullException("Не удалось получить сервис операций iiko");
      Notifications = container.TryGet<INotificationService>();
      Credentials = container.TryGet<ICredentials>();
      IntegrationService = container.TryGet<IPluginIntegrationService>();
      LicensingServices = container.TryGet<ILicensingService>();
      Logger = container.TryGet<ILogger>()!;
      AppCache = container.TryGet<IAppCache>()!;
      ViewSession = container.TryGet<IViewSession>()!;
      Container = container;
    }
  }
}

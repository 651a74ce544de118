/*
 * Registers the iikoFront services, the credentials and a file logger with ServiceProvider as
 * lambdas, then builds InitPlugin, which Dispose later disposes.
 */
namespace UniversalCommunicatorPlugin
{
  using System;
  using System.IO;
  using System.Reactive.Disposables;
  using Plugin.Extension;
  using Resto.Front.Api;
  using Serilog;

  /// <summary>
  /// Класс плагина, который создаёт iikoFront
  /// </summary>
  public class UniversalCommunicatorFrontPlugin : IFrontPlugin
  {
    private readonly InitPlugin _initPlugin;

    public UniversalCommunicatorFrontPlugin()
    {
      ServiceProvider.AddDependency(x => Resto.Front.Api.PluginContext.Operations);
      ServiceProvider.AddDependency(x => Resto.Front.Api.PluginContext.Notifications);
      ServiceProvider.AddDependency(x => Resto.Front.Api.PluginContext.Integration);
      ServiceProvider.AddDependency(x => Resto.Front.Api.PluginContext.Licensing);
      // GetCredentials is called whenever this lambda is invoked, not during registration.
      ServiceProvider.AddDependency(x => Resto.Front.Api.PluginContext.Operations.GetCredentials());

      // The log file goes into the iikoFront configs directory, and the logger is registered
      // before InitPlugin is constructed.
      var logPath = Path.Combine(Resto.Front.Api.PluginContext.Integration.GetConfigsDirectoryPath(), "UniversalCommunicatorPlugin.log");
      Log.Logger = new LoggerConfiguration().WriteTo.File(logPath).CreateLogger();
      ServiceProvider.AddDependency(x => Log.Logger);

      _initPlugin = new InitPlugin(new CompositeDisposable());
    }

    public void Dispose()
    {
      _initPlugin.Dispose();
    }
  }
}

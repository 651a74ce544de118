/*
 * Loads the Ixtano settings from XML in the configs directory. If that file is absent, it falls
 * back to a base file next to the plugin assembly, and then to IxtanoConfig.Default. Either
 * fallback is written into the configs directory so later loads find it there.
 */
using System.IO;
using System.Reflection;
using Clients.Ixtano.Models;
using UniversalCommunicatorPlugin.App.Extensions;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	public static class IxtanoConfigHelper
	{
		private const string BaseConfigFileName = "base.ixtano_config.xml";
		private const string ConfigFileName = "ixtano_config.xml";
		public static IxtanoConfig Load()
		{
			string configFilePath = Path.Combine(PluginContext.IntegrationService.GetConfigsDirectoryPath(), ConfigFileName);
			var defaultConfig = IxtanoConfig.Default;
			if (File.Exists(configFilePath))
			{
				// An existing file is returned as parsed and is not rewritten.
				return File.ReadAllText(configFilePath).FromXml<IxtanoConfig>();
			}
			configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);
			if (File.Exists(configFilePath))
			{
				defaultConfig = File.ReadAllText(configFilePath).FromXml<IxtanoConfig>();
				Save(defaultConfig);
				return defaultConfig;
			}
			Save(defaultConfig);
			return defaultConfig;
		}
		public static void Save(IxtanoConfig config)
		{
			// WriteAllText creates the file or replaces its whole content.
			File.WriteAllText(Path.Combine(PluginContext.IntegrationService.GetConfigsDirectoryPath(), ConfigFileName), config.ToXml());
		}
	}
}

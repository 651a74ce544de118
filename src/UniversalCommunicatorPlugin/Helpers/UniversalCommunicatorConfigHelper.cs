/*
 * Loads UniversalCommutatorConfig from XML. The configs-directory file is used first, then the
 * base file beside the plugin assembly, then the type's Default. A fallback result is saved into
 * the configs directory, so the next Load reads that copy instead.
 */
using System.IO;
using System.Reflection;
using UniversalCommunicatorClientLibrary.Models;
using UniversalCommunicatorPlugin.App.Extensions;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	public static class UniversalCommunicatorConfigHelper
	{
		private const string BaseConfigFileName = "base.universalcommunicator_config.xml";
		private const string ConfigFileName = "universalcommunicator_config.xml";
		public static UniversalCommutatorConfig Load()
		{
			var configFilePath = Path.Combine(PluginContext.IntegrationService.GetConfigsDirectoryPath(), ConfigFileName);
			var defaultConfig = UniversalCommutatorConfig.Default;
			if (File.Exists(configFilePath))
			{
				return File.ReadAllText(configFilePath).FromXml<UniversalCommutatorConfig>();
			}
			// The base file is looked up in the folder the executing assembly was loaded from,
			// found by taking the directory part of its Location.
			configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);
			if (File.Exists(configFilePath))
			{
				defaultConfig = File.ReadAllText(configFilePath).FromXml<UniversalCommutatorConfig>();
				Save(defaultConfig);
				return defaultConfig;
			}
			Save(defaultConfig);
			return defaultConfig;
		}

		public static void Save(UniversalCommutatorConfig config)
		{
			// WriteAllText creates the file or overwrites it completely with the serialized
			// config.
			File.WriteAllText(Path.Combine(PluginContext.IntegrationService.GetConfigsDirectoryPath(), ConfigFileName), config.ToXml());
		}
	}
}

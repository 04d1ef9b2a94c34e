/*
 * Reads the plugin configuration from Plugins/Resto.Front.Api.SailPlayPlugin/config.json under the
 * process's current directory. It deserializes the file with Json.NET into PluginConfig and
 * returns it through its interface.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace SailPlayPlugin.App.Helpers
{
    internal static class ConfigLoader
    {
        #region Constants

        public const string IikoPluginsFolderName = @"Plugins";
        public const string PluginFolderName = @"Resto.Front.Api.SailPlayPlugin";
        public const string ConfigFileName = @"config.json";

        #endregion

        public static Interfaces.IPluginConfig PluginConfigLoad()
        {
            string configFilePath = Path.Combine(Environment.CurrentDirectory, IikoPluginsFolderName, PluginFolderName, ConfigFileName);

            // A missing file throws FileNotFoundException naming the full path that was tried.
            if (!File.Exists(configFilePath))
            {
                throw new FileNotFoundException($"File {configFilePath} not exists");
            }

            return JsonConvert.DeserializeObject<Models.PluginConfig>(File.ReadAllText(configFilePath));
        }
    }
}

/*
 * Asks an update server for the latest plugin version by downloading
 * {projectName}/plugin/{releaseType}/version relative to the given base URI. The body is returned
 * as UTF-8 text with all whitespace and curly braces removed, and any failure is logged and
 * returns null.
 */
using RestSharp;
using Serilog;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SailPlayPlugin.App.Helpers
{
    public static class PluginVersionHelper
    {
        public static string GetLastVersion(string uri, string projectName, string releaseType)
        {
            // The string is parsed outside the try, so an invalid URI string throws instead of
            // returning null.
            return GetLastVersion(new Uri(uri), projectName, releaseType);
        }

        public static string GetLastVersion(Uri uri, string projectName, string releaseType)
        {
            try
            {
                var client = new RestClient(uri);
                var req = new RestRequest($"{projectName}/plugin/{releaseType}/version");
                byte[] data = client.DownloadData(req);
                string version = Encoding.UTF8.GetString(data);
                // For example, a body of { 1.2.3 } followed by a newline becomes 1.2.3.
                return Regex.Replace(version, @"(([\s{}])*)", "");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При получении актуальной версии плагина произошла ошибка: {ErrorMessage}", ex.Message);
                return null;
            }
        }
    }
}

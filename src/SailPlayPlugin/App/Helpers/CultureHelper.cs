/*
 * Loads the WPF string resource dictionary matching the terminal's UI culture and copies its
 * strings into plugin windows. GetCultureResourceDictionary builds a component URI such as
 * Strings.de-DE.xaml from the host culture name, and falls back to Strings.en-US.xaml if reading
 * the culture or loading the dictionary throws. Every other helper here calls it, so each call
 * loads the dictionary anew.
 */
using Serilog;
using System;

namespace SailPlayPlugin.App.Helpers
{
    internal static class CultureHelper
    {
        public static string GetCultureUriPath()
        {
            return GetCultureResourceDictionary().Source.LocalPath;
        }

        public static string GetCultureString(string key)
        {
            // Null when the key is missing or its value is not a string.
            string result = GetCultureResourceDictionary()[key] as string;

            return result;
        }

        public static System.Windows.ResourceDictionary GetCultureResourceDictionary()
        {
            string cultureName;
            Uri cultureResourceDictionaryUri;
            try
            {
                cultureName = PluginContext.Operations.GetHostTerminalSettings()?.UICulture?.ToString();

                // A null culture name makes the path end in Strings..xaml; the English fallback
                // applies only if building or loading the dictionary throws.
                cultureResourceDictionaryUri = new Uri("/SailPlayPlugin;component/App/Wpf/Res/Strings/Strings." + cultureName + ".xaml", UriKind.Relative);
                return new System.Windows.ResourceDictionary { Source = cultureResourceDictionaryUri };
            }
            catch (Exception)
            {
                cultureResourceDictionaryUri = new Uri("/SailPlayPlugin;component/App/Wpf/Res/Strings/Strings.en-US.xaml", UriKind.Relative);

                return new System.Windows.ResourceDictionary { Source = cultureResourceDictionaryUri };
            }
        }

        public static void SetLanguageDictionary(System.Windows.Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            var resource = GetCultureResourceDictionary();

            // Every string key is copied into each merged dictionary of the window. Blank or
            // non-string values leave the existing entry, and a failure is logged per key and
            // dictionary without stopping the loop.
            foreach (string key in resource.Keys)
            {
                foreach (System.Windows.ResourceDictionary rd in window.Resources.MergedDictionaries)
                {
                    string strResourceValue = null;
                    try
                    {
                        strResourceValue = resource[key] as string;
                        if (!string.IsNullOrWhiteSpace(strResourceValue))
                        {
                            rd[key] = strResourceValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Не удалось присвоет ключу {Key} локализованное значение {Value}: {ErrorMessage}", key, strResourceValue, ex.Message);
                    }
                }
            }
        }
    }
}

/*
 * Run pushes three disposable event handlers onto the caller's stack, then logs the installed and
 * latest release and tells the operator when they differ. Stop only logs.
 */
using SailPlayPlugin.App.Handlers;
using SailPlayPlugin.App.Helpers;
using Serilog;
using System;
using System.Collections.Generic;

namespace SailPlayPlugin
{
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            subscriptions.Push(new OrderEventsHandler());
            subscriptions.Push(new CafeSessionEventsHandler());
            subscriptions.Push(new NavigatingScreenEventsHandler());

            // This reads PluginContext.Config, so PluginContext.Initialize must have run first, or
            // this line throws NullReferenceException.
            var lastVersion = PluginVersionHelper.GetLastVersion(PluginContext.Config.UpdateServer, projectName, releaseType);
            Log.Information("Версия плагина: {ReleaseVersion}, последняя версия: {LastVersion}", releaseVersion, lastVersion);

            // A blank or missing answer shows nothing. Otherwise any string difference, even an
            // older version on the server, triggers the notice.
            if (!string.IsNullOrWhiteSpace(lastVersion) && lastVersion != releaseVersion)
            {
                PluginContext.Operations.AddNotificationMessage($"Доступна новая версия плагина SailPlay: {lastVersion} (установлена {releaseVersion})");
            }
        }

        public static void Stop()
        {
            Log.Information("Остановка плагина SailPlay.");
        }
    }
}

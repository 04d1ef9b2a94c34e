/*
 * Starts the plugin when the front host creates it and tears it down when the host disposes it.
 * The constructor sets up the global Serilog logger, then the local plugin context and the view
 * session, then passes the subscription stack to SailPlayPlugin.Plugin.Run. A startup exception is
 * written to the host log and swallowed, so the object is still created. Dispose reverses this: it
 * stops the plugin, disposes the subscriptions last-in first-out, shuts down the view session and
 * flushes Serilog last.
 */
namespace Plugin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    using Awesome.Iiko.ViewSession;

    using global::SailPlayPlugin;

    using Plugin.Extensions;

    using Resto.Front.Api.Attributes;

    using Sentry;

    using Serilog;

    using Sentry.Serilog;

    /// <summary>
    /// Реализация точки входа в плагин
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : Resto.Front.Api.IFrontPlugin
    {
        /// <summary>
        /// Holds the disposables handed out during startup; as a stack, the one added last is
        /// disposed first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            this.subscriptions = new Stack<IDisposable>();
            try
            {
                // Logging is set up first so that Serilog is ready before the view session and the
                // plugin start.
                this.InitializeComponents();
                ViewSession.Initialize();

                global::SailPlayPlugin.Plugin.Run(
                    this.subscriptions,
                    Consts.ProjectName,
                    Consts.ReleaseType,
                    Consts.ReleaseVersion);
            }
            catch (Exception e)
            {
                // The host log is used here because Serilog may be the part that failed; entries
                // already on the stack stay there for Dispose.
                Resto.Front.Api.PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            // The logger is configured before PluginContext.Initialize, so the context can already
            // log through Serilog.
            InitializeLogger();

            PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Replaces the process-wide Serilog logger: every event gets four release properties
            // and goes to an HTTP endpoint, Sentry and the host log.
            Serilog.Log.Logger = new LoggerConfiguration()
               .Enrich.WithProperty("ProjectName", Consts.ProjectName)
               .Enrich.WithProperty("SourceName", Consts.SourceName)
               .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
               .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
               .WriteTo.Http(Consts.ElkUrl)
               .WriteTo.Sentry(o =>
                {
                    o.Dsn = Consts.SentryDsn;
                    o.SendDefaultPii = true;
                    o.StackTraceMode = StackTraceMode.Enhanced;
                    o.Environment = Consts.ReleaseType;
                    o.Release = Consts.ReleaseVersion;
                    // Sentry keeps only Error and Fatal, as events and as breadcrumbs; lower
                    // levels still reach the other two sinks.
                    o.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Error;
                    o.MinimumEventLevel = Serilog.Events.LogEventLevel.Error;
                    o.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    o.DefaultTags.Add("SourceName", Consts.SourceName);
                    o.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    o.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                })
                .WriteTo.IikoSink()
               .CreateLogger();
        }

        public void Dispose()
        {
            try
            {
                // The plugin is stopped before its subscriptions are released.
                global::SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                // skip issues with non-existed interceptor
            }
            catch (Exception e)
            {
                Resto.Front.Api.PluginContext.Log.Error(e.Message, e);
            }
            // Each disposal has its own try, so one failing entry does not stop the rest; the loop
            // ends once the stack is empty.
            while (this.subscriptions.Any())
            {
                try
                {
                    this.subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    // skip issues with non-existed interceptor
                }
                catch (Exception e)
                {
                    Resto.Front.Api.PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                Resto.Front.Api.PluginContext.Log.Error(e.Message, e);
            }

            // Flushing comes last so events logged during shutdown are still delivered; afterwards
            // Serilog is closed, so the final message goes to the host log.
            Serilog.Log.CloseAndFlush();
            Resto.Front.Api.PluginContext.Log.Info("Plugin stopped.");
        }
    }
}

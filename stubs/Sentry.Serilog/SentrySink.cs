// Stand-in for the sink and WriteTo.Sentry of the Sentry.Serilog NuGet package (not served here):
// hands Serilog events on to the Sentry package; nothing here ever throws into the logging caller.
namespace Sentry.Serilog
{
    using System;

    using global::Serilog.Core;
    using global::Serilog.Events;

    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions options;
        private readonly IDisposable sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            this.options = options;
            try
            {
                this.sdk = SentrySdk.Init(options);
            }
            catch (Exception)
            {
                // Sentry stays disabled (e.g. a malformed DSN); logging goes on without it
            }
        }

        public void Emit(LogEvent logEvent)
        {
            try
            {
                var message = logEvent.RenderMessage();
                if (logEvent.Level >= this.options.MinimumEventLevel)
                {
                    if (logEvent.Exception != null)
                    {
                        // An event with an exception reaches Sentry here as the bare exception,
                        // without the rendered message or the Serilog level, and no event carries
                        // the log event's properties; the Sentry.Serilog sink sends a single event
                        // holding the message, level, exception and properties.
                        SentrySdk.CaptureException(logEvent.Exception);
                    }
                    else
                    {
                        SentrySdk.CaptureMessage(message, ToSentryLevel(logEvent.Level));
                    }
                }

                if (logEvent.Level >= this.options.MinimumBreadcrumbLevel)
                {
                    SentrySdk.AddBreadcrumb(message, level: ToBreadcrumbLevel(logEvent.Level));
                }
            }
            catch (Exception)
            {
                // never throw into the caller
            }
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level) => level switch
        {
            LogEventLevel.Fatal => SentryLevel.Fatal,
            LogEventLevel.Error => SentryLevel.Error,
            LogEventLevel.Warning => SentryLevel.Warning,
            LogEventLevel.Information => SentryLevel.Info,
            _ => SentryLevel.Debug,
        };

        private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level) => level switch
        {
            LogEventLevel.Fatal => BreadcrumbLevel.Fatal,
            LogEventLevel.Error => BreadcrumbLevel.Error,
            LogEventLevel.Warning => BreadcrumbLevel.Warning,
            LogEventLevel.Information => BreadcrumbLevel.Info,
            _ => BreadcrumbLevel.Debug,
        };

        public void Dispose()
        {
            try
            {
                this.sdk?.Dispose(); // flushes and closes Sentry
            }
            catch (Exception)
            {
                // never throw into the caller
            }
        }
    }
}

namespace Serilog
{
    using System;

    using Serilog.Configuration;

    using Sentry.Serilog;

    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions?.Invoke(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}

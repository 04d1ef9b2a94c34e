// Stand-in for SentrySerilogOptions of the Sentry.Serilog NuGet package (not served here).
namespace Sentry.Serilog
{
    using global::Serilog.Events;

    /// <summary>Sentry's options plus the levels from which Serilog events become breadcrumbs and Sentry events.</summary>
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;

        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }
}

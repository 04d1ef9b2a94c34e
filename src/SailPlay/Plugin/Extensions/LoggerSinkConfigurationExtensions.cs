/*
 * Adds a logger-configuration method that attaches an IikoSink; a null formatProvider renders
 * messages with default formatting.
 */
namespace Plugin.Extensions
{
    using System;

    using Plugin.LogEventSinks;

    using Serilog;
    using Serilog.Configuration;
    using Serilog.Core;

    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(
            this LoggerSinkConfiguration loggerConfiguration,
            IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}

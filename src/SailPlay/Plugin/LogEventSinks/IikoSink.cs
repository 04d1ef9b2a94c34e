/*
 * Serilog sink that renders each event's message and writes it to the front host's log, turning
 * Serilog levels into the host's Error, Info and Warn calls.
 */
namespace Plugin.LogEventSinks
{
    using System;

    using Serilog.Core;
    using Serilog.Events;

    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            this._formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage(this._formatProvider);

            // Error and Fatal go to Error, with the exception attached when there is one.
            if (logEvent.Level >= LogEventLevel.Error)
            {
                if (logEvent.Exception != null)
                {
                    Resto.Front.Api.PluginContext.Log.Error(message, logEvent.Exception);
                }
                else
                {
                    Resto.Front.Api.PluginContext.Log.Error(message);
                }
            }
            else
            {
                // Below Error, only Information maps to Info; Warning and any lower level go to
                // Warn, and their exceptions are not passed on.
                if (logEvent.Level == LogEventLevel.Information)
                {
                    Resto.Front.Api.PluginContext.Log.Info(message);
                }
                else
                {
                    Resto.Front.Api.PluginContext.Log.Warn(message);
                }
            }
        }
    }
}

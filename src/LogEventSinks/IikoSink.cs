/*
 * Serilog sink that renders each event's message and writes it to the iiko host log at a matching
 * level.
 */
using System;

using Resto.Front.Api;

using Serilog.Core;
using Serilog.Events;

namespace Plugin.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;
        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // A null provider, which is the extension's default, leaves formatting to Serilog's
            // defaults.
            var renderMessage = logEvent.RenderMessage(_formatProvider);

            if (logEvent.Level == LogEventLevel.Error && logEvent.Exception != null)
            {
                PluginContext.Log.Error(renderMessage, logEvent.Exception);
            }
            else if(logEvent.Level == LogEventLevel.Error)
            {
                PluginContext.Log.Error(renderMessage);
            }
            else if(logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(renderMessage);
            }
            else
            {
                // Every level other than Error and Information, including Fatal, Debug and
                // Verbose, is written as a warning.
                PluginContext.Log.Warn(renderMessage);
            }
        }
    }
}

/*
 * Adds an IikoSink method to Serilog sink configuration so a logger can route its events to the
 * iiko host log.
 */
using System;

using Plugin.LogEventSinks;

using Serilog;
using Serilog.Configuration;

namespace Plugin.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration loggerConfiguration, IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}

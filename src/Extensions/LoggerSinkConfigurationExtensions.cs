/*
 * Adds an IikoSink option to Serilog's WriteTo; the sink is registered at Verbose with no level
 * switch, so it does no level filtering of its own.
 */
using System;
using Plugin.LogEventSinks;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(
            this LoggerSinkConfiguration loggerConfiguration,
            IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(
                new IikoSink(formatProvider),
                LogEventLevel.Verbose,
                null);
        }
    }
}

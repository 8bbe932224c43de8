// Stand-in for Serilog.Sinks.EventLog, which is not served here: writes each event, rendered with
// the output template, to System.Diagnostics.EventLog (on Windows, the Application log).
using System.Diagnostics;
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Serilog.Sinks.EventLog
{
    public class EventLogSink : ILogEventSink
    {
        private readonly string source;
        private readonly MessageTemplateTextFormatter formatter;

        public EventLogSink(string source, string outputTemplate)
        {
            this.source = source;
            formatter = new MessageTemplateTextFormatter(outputTemplate);
        }

        public void Emit(LogEvent logEvent)
        {
            var text = new StringWriter();
            formatter.Format(logEvent, text);
            var type = logEvent.Level >= LogEventLevel.Error ? EventLogEntryType.Error
                : logEvent.Level == LogEventLevel.Warning ? EventLogEntryType.Warning
                : EventLogEntryType.Information;
            System.Diagnostics.EventLog.WriteEntry(source, text.ToString(), type);
        }
    }
}

namespace Serilog
{
    public static class LoggerConfigurationEventLogExtensions
    {
        /// <summary>
        /// manageEventSource false: the source is expected to exist already; none is created.
        /// </summary>
        public static LoggerConfiguration EventLog(this LoggerSinkConfiguration loggerConfiguration, string source, bool manageEventSource = false, string outputTemplate = "{Message}{NewLine}{Exception}", LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum)
        {
            return loggerConfiguration.Sink(new Sinks.EventLog.EventLogSink(source, outputTemplate), restrictedToMinimumLevel);
        }
    }
}

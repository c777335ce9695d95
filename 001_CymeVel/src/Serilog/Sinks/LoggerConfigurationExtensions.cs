/*
 * Serilog configuration helpers that attach the console sink and a rolling file sink, each
 * formatting events through a message template. RollingFile also returns the sink it creates
 * through an out parameter, which lets LogsService dispose file sinks directly when it needs the
 * files closed.
 */
using System;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using Serilog.Sinks.RollingFile;

namespace Serilog.Sinks
{
    public static class LoggerConfigurationExtensions
    {
        private const string DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}";
        /// <summary>
        /// 2 * 1024 * 1024 = 2,097,152 bytes, used only when a caller passes no size limit.
        /// </summary>
        private const long FileSizeLimitInBytes = 1024 * 1024 * 2; // 2 MB

        public static LoggerConfiguration XamarinStudioConsole(
            this LoggerSinkConfiguration sinkConfiguration,
            string outputTemplate = DefaultOutputTemplate,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            IFormatProvider formatProvider = null)
        {
            if (sinkConfiguration == null)
            {
                throw new ArgumentNullException(nameof(sinkConfiguration));
            }

            if (outputTemplate == null)
            {
                throw new ArgumentNullException(nameof(outputTemplate));
            }

            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            // The level passed here drops events below it before they reach this sink.
            return sinkConfiguration.Sink(new XamarinStudioConsoleSink(formatter), restrictedToMinimumLevel);
        }

        public static LoggerConfiguration RollingFile(
            this LoggerSinkConfiguration configuration,
            string logFileFormat,
            out RollingFileSink sink,
            LogEventLevel minimumLevel = LevelAlias.Minimum,
            string outputTemplate = DefaultOutputTemplate,
            IFormatProvider formatProvider = null,
            long fileSizeLimitBytes = FileSizeLimitInBytes,
            int? retainedFileCountLimit = 31)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));
            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);

            // The sink is assigned to the out parameter before registration; with no count given,
            // 31 files are retained, while null keeps every file.
            sink = new RollingFileSink(logFileFormat, formatter, fileSizeLimitBytes, retainedFileCountLimit);
            return configuration.Sink(sink, minimumLevel);
        }
    }
}

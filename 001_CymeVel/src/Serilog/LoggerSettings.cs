/*
 * Constants for the logging set-up: message templates, levels, size and retention limits and the
 * paths of the log files, all placed under one Logs folder so that zipping that folder collects
 * every log.
 */
using Serilog.Events;
using CymeVel.Utils;

namespace Serilog
{
    public static class LoggerSettings
    {
        public const string AppStartLogLine = "--- CymeVel {AppBuildVersion:l} ---";
        public const string DeviceInfoLogLine = "{DeviceName:l} {DeviceType:l} {OSVersion:l} {DeviceCulture:l} {DeviceScreenScale}";
        public const string DeviceIdLogLine = "{{{DeviceId}}}";
        public const string ConsoleOutputTemplate = "[{Level}] [{ThreadId}] {SourceContext}{SourceMember}{SourceLine} {Message}{Exception}";
        public const string FileOutputTemplate = "{Timestamp:HH:mm:ss.fff} | {Level} | {ThreadId} | {SourceContext}{SourceMember}{SourceLine} {Message}{NewLine}{Exception}";
        public const string ServerOutputTemplate = "{Timestamp:HH:mm:ss.fff} | {Level} | {ThreadId} | {SourceContext}{SourceMember}{SourceLine} {Message}{NewLine}{Exception}";
        public const string HockeyAppOutputTemplate = "{Timestamp:HH:mm:ss.fff} | {Level} | {ThreadId} | {SourceContext}{SourceMember}{SourceLine} {Message}{NewLine}{Exception}";
        /// <summary>
        /// Retention counts per sink: files beyond the count are deleted oldest first by the
        /// rolling sink, so the HockeyApp folder keeps a single file.
        /// </summary>
        public const int MaxLogFilesCount = 3;
        public const int MaxServerLogFilesCount = 3;
        public const int MaxHockeyAppLogFilesCount = 1;
        public const int LogFileMBs = 10;
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; the long literals keep the product in long
        /// arithmetic.
        /// </summary>
        public const long LogFileSize = LogFileMBs * 1024L * 1024L; // MB to bytes
        public const long HockeyAppLogFileSize = LogFileMBs * 1024L * 1024L; // MB to bytes
        public const bool LogCommunicationWithServer = true;

        public static readonly string LogsDirectory = FileHelper.GetPath("Logs");
        /// <summary>
        /// The rolling sink replaces {Date} with the current date, giving one file per day.
        /// </summary>
        public static readonly string LogFileFormat = FileHelper.GetPath("Logs//{Date}.log");
        public static readonly string ServerLogFileFormat = FileHelper.GetPath("Logs//ServerLogs//{Date}.log");
        public static readonly string HockeyAppLogsDirectory = FileHelper.GetPath("Logs//HockeyApp");
        /// <summary>
        /// Declared after HockeyAppLogsDirectory because static initializers run in textual order;
        /// placed earlier, it would read that field while still null.
        /// </summary>
        public static readonly string HockeyAppLogFileFormat = FileHelper.GetPath(HockeyAppLogsDirectory + "//{Date}.log");

        public static readonly LogEventLevel ConsoleLogLevel = LogEventLevel.Debug;
        public static readonly LogEventLevel FileLogLevel = LogEventLevel.Debug;
        /// <summary>
        /// Used as an exact-match filter in StartLogger, so the server log holds only Verbose
        /// events.
        /// </summary>
        public static readonly LogEventLevel ServerLogLevel = LogEventLevel.Verbose;
        public static readonly LogEventLevel HockeyAppLogLevel = LogEventLevel.Debug;
    }
}

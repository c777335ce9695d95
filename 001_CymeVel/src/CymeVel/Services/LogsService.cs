/*
 * Owns the app's Serilog pipeline and its log files: StartLogger builds a logger writing to the
 * console, a general rolling file, a HockeyApp rolling file and a server rolling file, keeping the
 * three file sinks in static fields so StopLogger can close them. SendLogs and GetHockeyAppLogs
 * both stop the file sinks, read the log folder and start a fresh logger again, so these sinks are
 * shared across every instance and call. SendLogs zips the whole log folder, uploads the archive
 * over HTTP and reports failures as a returned string rather than an exception.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutofacSerilogIntegration;
using Serilog;
using Serilog.Core;
using Serilog.Enrichers;
using Serilog.Events;
using Serilog.Formatting.Display;
using Serilog.MMS;
using Serilog.Sinks;
using Serilog.Sinks.RollingFile;
using CymeVel.Common.Services;
using CymeVel.Services;
using CymeVel.Utils;
using LoggerConfigurationExtensions = Serilog.Sinks.LoggerConfigurationExtensions;

namespace CymeVel.Services
{
    public class LogsService : ILogsService
    {
        private const string DateFormat = "yyyyMMdd-HHmmss";
        private const string HttpAddress = "https://logcollector.example/api/LogSubmission/";
        private const string HttpHeader = "X-MIRAGE-LOG";

        /// <summary>
        /// Static because StartLogger and StopLogger are static; each StartLogger call overwrites
        /// them with the newly created sinks.
        /// </summary>
        private static RollingFileSink _globalFileSink;
        private static RollingFileSink _serverFileSink;
        private static RollingFileSink _hockeyAppFileSink;

        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IFtpClient _ftpClient;

        public LogsService(IDeviceInfoService deviceInfoService, IFtpClient ftpClient)
        {
            _deviceInfoService = deviceInfoService;
        }

        public static void StartLogger()
        {
            // The root level is Verbose so nothing is dropped before the sinks, and each sink
            // applies its own level; EnrichWithDeviceInfo reads the device values once, here.
            var config = new LoggerConfiguration()
                         .Enrich.With(new ThreadIdEnricher())
                         .EnrichWithDeviceInfo()
                         .MinimumLevel.Verbose()
                         .WriteTo.XamarinStudioConsole(outputTemplate: LoggerSettings.ConsoleOutputTemplate, restrictedToMinimumLevel: LoggerSettings.ConsoleLogLevel);

            try
            {
                // If a file sink cannot be created, the exception skips the sinks after it, but
                // those already added and the console sink stay in the configuration and the
                // logger is still created below.
                config.WriteTo.RollingFile(LoggerSettings.LogFileFormat, out _globalFileSink, minimumLevel: LoggerSettings.FileLogLevel, outputTemplate: LoggerSettings.FileOutputTemplate, fileSizeLimitBytes: LoggerSettings.LogFileSize, retainedFileCountLimit: LoggerSettings.MaxLogFilesCount);
                config.WriteTo.RollingFile(LoggerSettings.HockeyAppLogFileFormat, out _hockeyAppFileSink, minimumLevel: LoggerSettings.HockeyAppLogLevel, outputTemplate: LoggerSettings.HockeyAppOutputTemplate, fileSizeLimitBytes: LoggerSettings.HockeyAppLogFileSize, retainedFileCountLimit: LoggerSettings.MaxHockeyAppLogFilesCount);
                // The server file sits in a sub-logger that passes only events whose level equals
                // ServerLogLevel, not those above it: with Verbose, a Verbose event reaches only
                // this file, while a Debug event reaches the console and the other two files but
                // not this one.
                config.WriteTo.Logger(
                    lc => lc.MinimumLevel.Verbose()
                            .Filter.ByIncludingOnly(e => e.Level == LoggerSettings.ServerLogLevel)
                            .WriteTo.RollingFile(LoggerSettings.ServerLogFileFormat, out _serverFileSink, outputTemplate: LoggerSettings.ServerOutputTemplate, fileSizeLimitBytes: LoggerSettings.LogFileSize, retainedFileCountLimit: LoggerSettings.MaxServerLogFilesCount)
                    );
            }
            catch (Exception)
            {
                // Cannot initialize the logger
                // Ignore exception. The app can continue without logging to file.
            }

            // Replaces the global Log.Logger with the new pipeline; this also runs when file sink
            // setup failed.
            Log.Logger = config.CreateLogger();
        }

        public static void StopLogger()
        {
            // Null-conditional calls cover a sink whose creation was never reached; Log.Logger
            // itself is left in place.
            _globalFileSink?.Dispose();
            _serverFileSink?.Dispose();
            _hockeyAppFileSink?.Dispose();
        }

        public void LogAppStart(ILogger logger)
        {
            // The messages take no arguments; their placeholders are filled from the properties
            // added by EnrichWithDeviceInfo, and the :l format writes strings without quotes.
            // DeviceIdLogLine's doubled braces are escapes, so the id is written wrapped in single
            // braces.
            logger.InContext().Information(LoggerSettings.AppStartLogLine);
            logger.InContext().Information(LoggerSettings.DeviceInfoLogLine);
            logger.InContext().Information(LoggerSettings.DeviceIdLogLine);
        }

        /// <summary>
        /// The body runs on a thread-pool thread and has no awaits; the result is an empty string
        /// on success, otherwise the collected error messages.
        /// </summary>
        public Task<string> SendLogs() => Task.Run(async () =>
        {
            string error = string.Empty;

            try
            {
                string date = DateTime.Now.ToString(DateFormat);
                // The name joins platform, idiom, device name, device id and a timestamp, then
                // drops unsafe characters, so a device name such as My:Phone becomes MyPhone.
                string logFile = FileHelper.GetPath(CleanseFileNameForSubmission($"{Xamarin.Forms.Device.RuntimePlatform}_{Xamarin.Forms.Device.Idiom}_{_deviceInfoService.Name}_{_deviceInfoService.Id}_{date}.zip"));

                // The file sinks are closed so the zip sees complete log files, and logging is
                // restarted right after the zip, even when it fails; events written in between
                // only reach the console.
                StopLogger();
                try
                {
                    // CreateFromDirectory includes subfolders, so the ServerLogs and HockeyApp
                    // folders inside the log directory go into the archive too; it throws if the
                    // zip file already exists.
                    ZipFile.CreateFromDirectory(LoggerSettings.LogsDirectory, logFile);
                }
                finally
                {
                    StartLogger();
                }

                using (var client = new System.Net.WebClient())
                {
                    try
                    {
                        // The archive's file name is sent in a custom header alongside the upload.
                        client.Headers.Add(HttpHeader, Path.GetFileName(logFile));
                        client.UploadFile(HttpAddress, logFile);
                    }
                    catch (WebException ex)
                    {
                        // A failed upload is recorded but not rethrown, so the local zip is still
                        // deleted below.
                        error = ex.Message;
                    }
                }

                if (File.Exists(logFile))
                {
                    File.Delete(logFile);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the upload, including a failed zip, are appended after a space,
                // so such a failure yields a string like " message".
                error += " " + ex.Message;
            }

            return error;
        });

        /// <summary>
        /// Keeps only letters, digits, hyphen, underscore, dot and space; any other character, such
        /// as a slash or colon in the device name or id, is removed.
        /// </summary>
        private string CleanseFileNameForSubmission(string filename)
        {
            //Yes, it's possible to have url safe file names, though according to http://www.ietf.org/rfc/rfc3986.txt, there are
            //a limited set of characters we can use in folder names, So we'll scrub anything that's not in:
            //http://tools.ietf.org/html/rfc3986#section-2.3
            return Regex.Replace(filename, "[^a-zA-Z0-9\\-_\\. ]", "");
        }

        public string GetHockeyAppLogs()
        {
            try
            {
                // The logger is stopped so the file can be read, and restarted afterwards.
                StopLogger();

                var directoryInfo = new DirectoryInfo(LoggerSettings.HockeyAppLogsDirectory);
                // Reads the newest file by last write time; an empty folder makes First throw and
                // a missing folder makes GetFiles throw, and both turn into the message below.
                return File.ReadAllText(directoryInfo.GetFiles().OrderByDescending(f => f.LastWriteTime).First().FullName);
            }
            catch (Exception e)
            {
                // Errors come back as text instead of an exception, so callers receive either the
                // file content or this message with the full exception.
                return $"Could not read {LoggerSettings.HockeyAppLogsDirectory}\n{e}";
            }
            finally
            {
                // Runs after the return value is computed, so the file is read while the sinks are
                // closed, and the logger is rebuilt whether reading succeeded or not.
                StartLogger();
            }
        }
    }
}

using System.Runtime.CompilerServices;

namespace Serilog.MMS
{
    /// <summary>
    /// Typing shorthand for logging with file name context
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Adds the calling method and line numbers to logging
        /// </summary>
        /// <param name="logger">Instance of <code>ILogger</code></param>
        /// <param name="callerMemberName">DO NOT ASSIGN A VALUE TO THIS PARAMETER</param>
        /// <param name="callerLineNumber">DO NOT ASSIGN A VALUE TO THIS PARAMETER</param>
        /// <returns>The current <code>ILogger</code> instance, which can then be used to log</returns>
        public static ILogger InContext(this ILogger logger, [CallerMemberName] string callerMemberName = null, [CallerLineNumber] int callerLineNumber = 0)
        {
            // Values are preformatted, e.g. ".GetDevices" and ":143 |", so a template can print
            // them side by side as-is; destructuring is off because both are plain strings.
            return logger
                .ForContext("SourceMember", $".{callerMemberName}", destructureObjects: false)
                .ForContext("SourceLine", $":{callerLineNumber} |", destructureObjects: false);
        }
    }
}

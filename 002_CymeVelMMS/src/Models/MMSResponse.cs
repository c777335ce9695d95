using System;
using System.Xml.Serialization;

using Serilog;

namespace CymeVel.MMS.Models
{
    /// <summary>
    /// Mms response wrapper.
    /// </summary>
    public class MMSResponse
    {
        private readonly ILogger _logger;

        public MMSResponse(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Raw response string.
        /// </summary>
        public virtual string Response { get; internal set; }

        /// <summary>
        /// Mms error.
        /// </summary>
        public string Error { get; internal set; }

        /// <summary>
        /// Returns a value indicating whether or not the response has an error.
        /// </summary>
        public bool HasError => !String.IsNullOrEmpty(Error);

        /// <summary>
        /// Get this response as an appropriate object.
        /// </summary>
        public T ConvertTo<T>() where T : class
        {
            // Null or empty replies return null without calling the parser, the same result as a
            // failed parse.
            if (String.IsNullOrEmpty(this.Response))
            {
                return null;
            }

            T obj;

            try
            {
                obj = MMSResponseParser.ParseXML<T>(Response);
            }
            catch (Exception ex)
            {
                // Any parse exception stops here and is logged with the target type's full name,
                // so callers only ever see null.
                _logger.Error(ex, $"MMSResponse.ConvertTo T: {typeof(T).FullName}");
                return null;
            }

            return obj;
        }
    }
}

/*
 * Builds text commands from an enum value and its arguments, and pulls a song GUID out of the
 * query string of an album art URL.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using CymeVel.MMS.Models;

namespace CymeVel.MMS.Utils
{
    public static class MMSUtils
    {
        /// <summary>
        /// Composes MMS command to be sent
        /// </summary>
        public static string ComposeCommand(MMSCommand command, params object[] args)
        {
            return string.Format(GetFormat(command, args.Length), args);
        }
        /// <summary>
        /// Composes MMS request to be sent
        /// </summary>
        public static string ComposeRequest(MMSRequest request, params object[] args)
        {
            return string.Format(GetFormat(request, args.Length), args);
        }

        /// <summary>
        /// Extracts song Guid from the Uri used to get the song's album cover
        /// </summary>
        public static Guid GetSongGuidFromArtUri(string artUri)
        {
            var result = Guid.Empty;
           
            if (string.IsNullOrWhiteSpace(artUri))
            {
                return result;
            }

            try
            {
                var uri = new Uri(artUri);
                var query = uri.Query;

                if (!string.IsNullOrEmpty(query))
                {
                    // Splitting on '?' as well drops the leading '?' of Uri.Query, so
                    // "?w=1&guid=x" gives "w=1" and "guid=x".
                    var pairs = query.Split("?&".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    foreach (var pair in pairs)
                    {
                        var keyValue = pair.Split('=');
                        // Skips any pair without exactly one '='.
                        if (keyValue.Length == 2)
                        {
                            var key = keyValue[0].ToLower();
                            switch (key)
                            {
                                case "guid":
                                    // A later guid pair overrides an earlier one, and a value that
                                    // fails to parse resets the result to Guid.Empty.
                                    Guid.TryParse(WebUtility.UrlDecode(keyValue[1]), out result);
                                    break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Appends one quoted placeholder per argument, so two arguments give NAME "{0}" "{1}".
        /// </summary>
        private static string GetFormat(object command, int numberOfParameters)
        {
            var sb = new StringBuilder(command.ToString());
            for (int i = 0; i < numberOfParameters; i++)
            {
                sb.Append(' ');
                sb.Append("\"{");
                sb.Append(i);
                sb.Append("}\"");
            }

            return sb.ToString();
        }
    }
}

/*
 * Sends GET, POST and PUT requests with HttpWebRequest and returns the response body as a string.
 * Each call runs the request on one pool task and waits on another pool task for at most 16
 * seconds. A timeout or any error yields an empty string, and on timeout the request task is left
 * to finish on its own. The content type is sent as both Content-Type and Accept. Errors are
 * logged, but callers cannot tell them apart from an empty body.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using CymeVel.MMS.Interfaces;
using Serilog;
using Serilog.Context;
using Serilog.MMS;

namespace CymeVel.MMS.Utils
{
    public class WebClient : IWebClient
    {
        private const string PostMethod = "POST";
        private const string PutMethod = "PUT";
        private const string GetMethod = "GET";
        private const string TextJson = "text/json";

        private readonly ILogger _logger;
        public WebClient(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns the body, or an empty string on error or after 16 seconds.
        /// </summary>
        public async Task<string> Get(string url, string contentType = TextJson)
        {
            var task = Task.Run(async () =>
            {
                try
                {
                    var request = WebRequest.CreateHttp(url);
                    request.Method = GetMethod;
                    request.ContentType = contentType;
                    request.Accept = contentType;

                    using var response = await request.GetResponseAsync();

                    using (var sr = new StreamReader(response.GetResponseStream()))
                    {
                        var entireString = await sr.ReadToEndAsync();
                        return entireString;
                    }
                }
                catch (Exception ex)
                {
                    // An error status comes with its response, which is closed here.
                    (ex as WebException)?.Response?.Dispose();
                    (_logger.InContext(nameof(Get))).Error(ex, "Could not prepare GET request, url: {0}, content-type: {1}", url, contentType);
                    return string.Empty;
                }
            });

            return await Task.Run(() =>
            {
                // Blocks a pool thread for up to 16000 ms; on timeout the request keeps running
                // but its result is dropped.
                if (task.Wait(16000))
                {
                    return task.Result;
                }
                else
                {
                    return string.Empty;
                }
            });
        }

        /// <summary>
        /// POST and PUT both go through Send; only the method differs.
        /// </summary>
        public async Task<string> Post(string url, string data, string contentType = TextJson)
        {
            return await Send(url, data, PostMethod, contentType);
        }

        public async Task<string> Put(string url, string data, string contentType = TextJson)
        {
            return await Send(url, data, PutMethod, contentType);
        }

        /// <summary>
        /// Writes data as the request body, then reads and returns the response body the same way
        /// Get does.
        /// </summary>
        private async Task<string> Send(string url, string data, string method, string contentType)
        {
            var task = Task.Run(async () =>
            {
                try
                {
                    var request = WebRequest.CreateHttp(url);
                    request.Method = method;
                    request.ContentType = contentType;
                    request.Accept = contentType;

                    // Disposing the writer flushes the data and closes the request stream, which
                    // has to happen before GetResponseAsync.
                    using (var sw = new StreamWriter(await request.GetRequestStreamAsync()))
                    {
                        sw.Write(data);
                    }

                    using var response = await request.GetResponseAsync();
                    using (var sr = new StreamReader(response.GetResponseStream()))
                    {
                        var entireString = await sr.ReadToEndAsync();
                        return entireString;
                    }

                }
                catch (Exception ex)
                {
                    // An error status comes with its response, which is closed here.
                    (ex as WebException)?.Response?.Dispose();
                    (_logger.InContext(nameof(Send))).Error(ex, "Could not prepare GET request, url: {0}, content-type: {1}", url, contentType);
                    return string.Empty;
                }
            });

            return await Task.Run(() =>
            {
                // Same 16000 ms limit as Get; on timeout the empty string is returned while the
                // request goes on.
                if (task.Wait(16000))
                {
                    return task.Result;
                }
                else
                {
                    return string.Empty;
                }
            });
        }
    }
}

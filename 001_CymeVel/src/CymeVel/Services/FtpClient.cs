using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace CymeVel.Services
{
    /// <summary>
    /// FTP client
    /// </summary>
    public class FtpClient : IFtpClient
    {
        private const int DefaultTimeout = 6000;
        private const int BufferLength = 2048;

        public Uri FtpServerAddress { get; set; }

        public NetworkCredential Credentials { get; set; }

        public void Initialize(string ftpAddress, NetworkCredential credentials)
        {
            Initialize(new Uri(ftpAddress), credentials);
        }

        public void Initialize(Uri ftpAddress, NetworkCredential credentials)
        {
            FtpServerAddress = ftpAddress;
            Credentials = credentials;
        }

        public Task<bool> UploadFile(string filePath, string serverFilePath)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Resolved against the server base address, so a leading '/' in serverFilePath
                    // replaces any path in the base, while a relative one is appended after its
                    // last '/'.
                    var requestAddress = new Uri(FtpServerAddress, serverFilePath);

                    var request = CreateFtpRequest(requestAddress, WebRequestMethods.Ftp.UploadFile);

                    var file = new FileInfo(filePath);

                    // The announced length is taken from the file as it is now; the loop below
                    // sends whatever the stream yields.
                    request.ContentLength = file.Length;

                    // Disposed on a failure too, which closes its data connection.
                    using Stream requestStream = request.GetRequestStream();

                    using (FileStream fileStream = File.OpenRead(filePath))
                    {
                        var buffer = new byte[BufferLength];
                        int count;
                        // The final pass reads 0 bytes and writes 0 bytes, which is harmless; the
                        // loop ends only once the file is fully read.
                        do
                        {
                            count = fileStream.Read(buffer, 0, BufferLength);
                            requestStream.Write(buffer, 0, count);
                        }
                        while (count != 0);
                    }

                    // The request stream must be closed before GetResponse, or the server never
                    // sees the end of the upload.
                    requestStream.Flush();
                    requestStream.Close();

                    return RunFtpRequest(request);
                }
                catch (Exception)
                {
                    // Any failure (bad path, missing file, network or timeout) is reported only as
                    // false; the cause is discarded.
                    return false;
                }
            });
        }

        public Task<bool> CreateDirectory(string dirPath)
        {
            return Task.Run(() =>
            {
                try
                {
                    bool rvResult = true;
                    // Empty segments from a leading or doubled '/' are skipped; "a/b" becomes "/a",
                    // then "/a/b".
                    string[] paths = dirPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    string dirToCreate = string.Empty;

                    foreach (string path in paths)
                    {
                        dirToCreate += "/" + path;

                        var requestAddress = new Uri(FtpServerAddress, dirToCreate);

                        var request = CreateFtpRequest(requestAddress, WebRequestMethods.Ftp.MakeDirectory);

                        // Every level is attempted even after a failure, and the result is true
                        // only if all levels succeed or already exist.
                        rvResult &= RunFtpRequest(request);
                    }

                    return rvResult;
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        private bool RunFtpRequest(FtpWebRequest request)
        {
            FtpWebResponse response = null;
            try
            {
                response = (FtpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // e.Response is null when no FTP reply was received (for example on a timeout),
                // and the status check then throws.
                response = (FtpWebResponse)e.Response;
                // For MKD, status 550 or 553 is treated as "directory already exists", so repeated
                // creation, or creation below an existing level, counts as success.
                if (request.Method == WebRequestMethods.Ftp.MakeDirectory && (response.StatusCode == FtpStatusCode.ActionNotTakenFilenameNotAllowed || response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                response?.Close();
            }

            // Any reply outside the listed codes, including errors taken from a
            // WebException, yields false.
            return response != null && _successCodes.Contains(response.StatusCode);
        }

        /// <summary>
        /// Creates an instance of the FtpWebRequest.NOTICE: Each instance can only be used for one request
        /// </summary>
        /// <param name="requestAddress">Address can be a directory or file</param>
        /// <param name="method">FTP method (e.g.. WebRequestMethods.Ftp.UploadFile)</param>
        private FtpWebRequest CreateFtpRequest(Uri requestAddress, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(requestAddress);
            request.Credentials = Credentials;
            request.Method = method;
            // Timeout is in milliseconds: 6000 gives six seconds for the request.
            request.Timeout = DefaultTimeout;
            request.UsePassive = true;
            request.UseBinary = true;
            // Each request opens its own control connection and closes it afterward, matching the
            // one-request-per-instance rule.
            request.KeepAlive = false;
            return request;
        }

        private readonly List<FtpStatusCode> _successCodes;

        public FtpClient()
        {
            _successCodes = new List<FtpStatusCode>
            {
                FtpStatusCode.ClosingControl,
                FtpStatusCode.ClosingData,
                FtpStatusCode.CommandOK,
                // MKD's own success reply, which is the last status where the closing reply is not read.
                FtpStatusCode.PathnameCreated
            };
        }
    }
}

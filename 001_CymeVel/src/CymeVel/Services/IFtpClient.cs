/*
 * FTP client contract: set the server address and credentials through the properties or an
 * Initialize overload taking a string or a Uri, then upload files or create directories
 * asynchronously, each returning a boolean.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace CymeVel.Services
{
    public interface IFtpClient
    {
        Uri FtpServerAddress { get; set; }
        NetworkCredential Credentials { get; set; }
        void Initialize(string ftpAddress, NetworkCredential credentials);
        void Initialize(Uri ftpAddress, NetworkCredential credentials);
        Task<Boolean> UploadFile(string filePath, string serverFilePath);
        Task<Boolean> CreateDirectory(string dirPath);
    }
}

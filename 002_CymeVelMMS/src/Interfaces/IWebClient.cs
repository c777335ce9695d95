/*
 * Minimal async HTTP client contract: GET, POST and PUT return text, and the content type defaults
 * to text/json.
 */
using System.Threading.Tasks;

namespace CymeVel.MMS.Interfaces
{
    public interface IWebClient
    {
        Task<string> Get(string url, string contentType = "text/json");

        Task<string> Post(string url, string data, string contentType = "text/json");

        Task<string> Put(string url, string data, string contentType = "text/json");
    }
}

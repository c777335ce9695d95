using System.Threading.Tasks;
using Serilog;

namespace CymeVel.Common.Services
{
	/// <summary>
	/// The app's log files.
	/// </summary>
	public interface ILogsService
	{
		void LogAppStart(ILogger logger);
		Task<string> SendLogs();
		string GetHockeyAppLogs();
	}
}

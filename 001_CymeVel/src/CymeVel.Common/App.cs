using CymeVel.Common.Services;
using Serilog;
using Xamarin.Forms;

namespace CymeVel.Common
{
	/// <summary>
	/// The shared Forms application. It is resolved after the logger starts, so it logs the start.
	/// </summary>
	public class App : Application
	{
		public App(ILogsService logsService, ILogger logger)
		{
			logsService.LogAppStart(logger);
		}
	}
}

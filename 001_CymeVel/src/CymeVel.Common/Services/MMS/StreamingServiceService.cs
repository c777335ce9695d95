namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server streaming requests.
	/// </summary>
	public class StreamingServiceService : IStreamingServiceService
	{
	}
}

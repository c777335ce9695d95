namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server scene requests.
	/// </summary>
	public class SceneService : ISceneService
	{
	}
}

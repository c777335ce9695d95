namespace CymeVel.Droid.Services
{
	/// <summary>
	/// Modal pop-ups.
	/// </summary>
	public interface IDroidModalPopupService
	{
	}
}

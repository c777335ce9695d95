namespace CymeVel.Common.Services
{
	/// <summary>
	/// Page navigation.
	/// </summary>
	public interface INavigationService
	{
	}
}

namespace CymeVel.Common.Services
{
	/// <summary>
	/// Toasts.
	/// </summary>
	public interface IToastService
	{
	}
}

namespace CymeVel.Common.Services
{
	/// <summary>
	/// Toasts.
	/// </summary>
	public class ToastService : IToastService
	{
	}
}

using System.Windows.Input;

namespace CymeVel.Common.Utils
{
	public static class CommandExtensions
	{
		/// <summary>
		/// Runs the command when it can run with the parameter.
		/// </summary>
		public static void ExecuteIfPossible(this ICommand command, object parameter)
		{
			if (command.CanExecute(parameter))
			{
				command.Execute(parameter);
			}
		}
	}
}

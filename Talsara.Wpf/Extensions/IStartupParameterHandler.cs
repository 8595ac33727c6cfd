namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// Handles the command-line parameters that a second start of the application hands to the
	/// running one (see ApplicationExtensions.SingleInstanceStartup).
	/// </summary>
	public interface IStartupParameterHandler
	{
		void Handle(string[] parameters);
	}
}

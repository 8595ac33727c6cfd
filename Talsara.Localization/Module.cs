using Ninject.Modules;

namespace Talsara.Localization
{
	/// <summary>
	/// Ninject module for Talsara.Localization.Wpf.
	/// </summary>
	public class Module : NinjectModule
	{
		/// <summary>
		/// Registers no bindings; loading the module has no effect.
		/// </summary>
		public override void Load() {
		}
	}
}

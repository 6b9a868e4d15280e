/*
 * Makes SCP available as a module that runs through the "shell" channel request of ShellModule.
 */
namespace ComponentPro.Net.Servers.Core {
	/// <summary>
	/// Represents the server module for SCP protocol.
	/// </summary>
	public class ScpModule : ShellModule {
		#region Constructors
		public ScpModule()
			: base("SCP", "shell", FileServerProtocol.Scp) {

		}
		#endregion
	}
}

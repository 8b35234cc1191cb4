using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile {
	public partial class PrivacyProfileSelectorViewModel {
		/// <summary>
		/// The status bar action while a restart is pending: restarts the computer.
		/// </summary>
		public ICommand RestartCommand {
			get {
				return GetCommand(nameof(RestartCommand), () => this._systemRestartService.Restart());
			}
		}
	}
}

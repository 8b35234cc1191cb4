using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.Crypto.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.Commands
{
	/// <summary>
	/// One instance is exported both as an app command and as the command line action ShowCrypto.
	/// </summary>
	[ExportEx(typeof(IAppCommand))]
	[ExportEx(typeof(ICommandLineAction))]
	internal class ShowCryptoCommand : IAppCommand, ICommandLineAction
	{
		private readonly INavigationService _navigation;

		public ShowCryptoCommand(INavigationService navigation)
		{
			_navigation = navigation;
		}

		public string Name => "ShowCryptoCommand";

		public CommandLineActionId ActionId => CommandLineActionId.ShowCrypto;

		public async Task ExecuteAsync(string parameter)
		{
            // The main page is opened first so the mining page is entered from it.
            _navigation.NavigateToMainPage();
            _navigation.NavigateTo<CryptoViewModel>();
            // Does no asynchronous work; the await only satisfies the async signature.
            await Task.CompletedTask;
		}
	}
}

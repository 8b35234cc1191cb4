/*
 * Starts the upsell purchase flow for a plan chosen by the command parameter, and can be run as an
 * app command or a command-line action. ExecuteAsync parses the parameter into a command word and
 * options. It maps the word to a URL source and an optional module, then runs the upsell flow with
 * them and the parsed options. An unrecognised word leaves the source empty, and ExecuteAsync
 * throws instead of running the flow.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ShowPlansCommand : IAppCommand, ICommandLineAction
    {
        private readonly IUpsellFlow _upsellFlow;
        private readonly IAppCommandParameterParser _parser;

        public ShowPlansCommand(IUpsellFlow upsellFlow,  IAppCommandParameterParser parser)
        {
            _upsellFlow = upsellFlow;
            _parser = parser;
        }

        public string Name => nameof(ShowPlansCommand);
        public CommandLineActionId ActionId => CommandLineActionId.ShowPlans;

        public async Task ExecuteAsync(string parameter)
        {
            Guard.NotNullOrEmpty(parameter, nameof(parameter));

            var (urlSource, module, parameters) = GetUpsellFlowArguments(parameter);

            // When no URL source was found, the None branch throws ArgumentException, so no upsell
            // flow starts and the exception surfaces from ExecuteAsync.
            await urlSource.Match(source => _upsellFlow.RunAsync(source, module, parameters),
                () => throw new ArgumentException("Failed to extract url source"));
        }

        /// <summary>
        /// Module stays null for every command except vpn_traffic, and the options pass through
        /// from the parser unchanged. For example "vpn_traffic" yields
        /// VpnTrafficLimitReachedInSidebar with "traffic_limit", while "get_pro" yields
        /// GetProInSidebar with null.
        /// </summary>
        private (Maybe<UrlSource> urlSource, string module, IReadOnlyDictionary<string, string> parameters) GetUpsellFlowArguments(string appCommandParameter)
        {
            var appCommandParameterModel = _parser.Parse(appCommandParameter);

            Maybe<UrlSource> urlSource = Maybe<UrlSource>.None;
            string module = null;

            // Case labels match the exact, case-sensitive string, so "Get_Pro" hits no case and
            // returns None.
            switch (appCommandParameterModel.Command)
            {
                case "vpn_traffic":
                    urlSource = UrlSource.VpnTrafficLimitReachedInSidebar;
                    module = "traffic_limit";
                    break;

                case "get_prime":
                    urlSource = UrlSource.GetPrimeInSidebar;
                    break;

                case "get_pro":
                    urlSource = UrlSource.GetProInSidebar;
                    break;

                case "get_antivirus":
                    urlSource = UrlSource.GetAntivirusInSidebar;
                    break;

                case "avpro":
                    urlSource = UrlSource.AvProPromotionWindow;
                    break;
            }

            return (urlSource, module, appCommandParameterModel.Options);
        }
    }
}

/*
 * Builds the command that opens the password manager, picking an in-app navigation command or a
 * web dashboard command based on the product feature set.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Commands
{
    /// <summary>
    /// Registered through DryIoc attributes; AppendNotKeyed adds this as a further unkeyed export
    /// of the interface rather than replacing an existing one.
    /// </summary>
    [ExportEx(typeof(IOpenPasswordManagerCommandFactory), IfAlreadyExported.AppendNotKeyed)]
    internal class OpenPasswordManagerCommandFactory : IOpenPasswordManagerCommandFactory
    {
        private readonly INavigationCommandFactory _navigationCommandFactory;
        private readonly IFactory<IOpenDashboardCommand> _openDashboardCommandFactory;
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public OpenPasswordManagerCommandFactory(INavigationCommandFactory navigationCommandFactory,
            IFactory<IOpenDashboardCommand> openDashboardCommandFactory,
            IReadOnlyProductFeatureSet featureSet)
        {
            _navigationCommandFactory = navigationCommandFactory;
            _openDashboardCommandFactory = openDashboardCommandFactory;
            _featureSet = featureSet;
        }

        /// <summary>
        /// Both properties create a new command on every read, so Create builds only the branch it
        /// returns.
        /// </summary>
        private ICommand Integrated => _navigationCommandFactory.Create<PasswordManagerProxyViewModel>();

        private ICommand WebDashboard => _openDashboardCommandFactory.Create();

        /// <summary>
        /// Checked on every call, so a feature set that changes later affects the next command;
        /// without the IntegratedPasswordManager feature the web dashboard command is returned.
        /// </summary>
        public ICommand Create() => _featureSet.Contains("IntegratedPasswordManager") == true
            ? Integrated
            : WebDashboard;
    }
}

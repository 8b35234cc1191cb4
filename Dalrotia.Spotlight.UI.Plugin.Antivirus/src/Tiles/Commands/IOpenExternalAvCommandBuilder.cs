/*
 * Fluent builder contract for a WPF ICommand. Each With method returns the builder so calls can
 * chain, and Build ends the chain with the ICommand.
 */
using System.Net;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    interface IOpenExternalAvCommandBuilder
    {
        IOpenExternalAvCommandBuilder WithUiRequestFactory(string parameter);

        IOpenExternalAvCommandBuilder WithScanRequestFactory();

        IOpenExternalAvCommandBuilder WithLogMessage(string logMessage);

        /// <summary>
        /// Takes a single HttpStatusCode, so success is set as one specific status value.
        /// </summary>
        IOpenExternalAvCommandBuilder WithSuccessOn(HttpStatusCode successCode);

        ICommand Build();
    }
}

/*
 * Builds a file Uri to a locally installed HTML template for messages whose content source is
 * Local. The folder comes from the injected environment and file existence is checked through the
 * file system backend, so both can be replaced in place of the real machine. The trigger's query
 * string from UriBuilderBase is appended. A missing template or a failure to form the Uri yields
 * None, which lets UrlExtractor move on to the online builder.
 */
using System;
using System.IO;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Messaging;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders
{
    /// <summary>
    /// Builds a file Uri to a template installed under Program Files
    /// (x86)\Dalrotia\Security\Templates. The template is named after the trigger.
    /// </summary>
    [ExportEx(typeof(ILocalUriBuilder))]
    public class LocalUriBuilder : UriBuilderBase, ILocalUriBuilder
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly Spotlight.Common.Utils.IEnvironment _environment;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ExplicitUriBuilder>(Component.NotificationSystem);

        public LocalUriBuilder(IFileSystemBackend fileSystemBackend, ITranslationManager translationManager, Spotlight.Common.Utils.IEnvironment environment, ILanguageConverter languageConverter)
            : base(translationManager, languageConverter)
        {
            _fileSystemBackend = fileSystemBackend;
            _environment = environment;
        }

        public Maybe<Uri> BuildUriFrom(InProductMessage message)
        {
            Guard.NotNull(message, nameof(message));
            // Any other content source yields None here, even if a matching template file exists.
            if (message.ContentSource != ContentSource.Local)
            {
                return Maybe.None;
            }

            // For a trigger named "Foo" this gives ...\Dalrotia\Security\Templates\Foo.html.
            var targetFile = Path.Combine(Path.Combine(_environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86), "Dalrotia", "Security", "Templates"), message.Trigger.Name + ".html");
            // A missing template yields None instead of a link to a file that is not there.
            if (!_fileSystemBackend.FileExists(targetFile))
            {
                return Maybe.None;
            }

            var queryString = GetQueryString(message.Trigger);
            // The "?" separator is added only when the query string has visible characters, so an
            // empty result leaves a bare file path.
            if (!string.IsNullOrWhiteSpace(queryString))
            {
                queryString = "?" + queryString;
            }

            try
            {
                return new Uri("file:///" + targetFile + queryString);
            }
            catch (System.Exception ex)
            {
                _logger.Warning(ex, "Failed creating uri to local notification.");
                return Maybe.None;
            }
        }
    }
}

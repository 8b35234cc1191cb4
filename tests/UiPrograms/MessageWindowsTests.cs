using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Reactive.Concurrency;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Icons;
using Dalrotia.Spotlight.Common.Utils.Mutexes;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.Common.Messaging;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Application.Messaging.CommandLine;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using Moq;
using Prism.DryIoc;
using Prism.Modularity;
using Xunit;

namespace Spotlight.Tests.UiPrograms
{
    /// <summary>
    /// The message windows (Dalrotia.Spotlight.UI.Application.Messaging): the messages they take from the command line and the service,
    /// and the address each is shown from. The messaging logic that opens and closes the windows
    /// holds WPF types in its lambdas' class, which Mono cannot load, so it does not run here.
    /// </summary>
    [Collection(UiAssemblyTypesCollection.Name)]
    public class MessageWindowsTests
    {
        private readonly Mock<INotificationServiceClient> _service = new Mock<INotificationServiceClient>();

        [Fact]
        public void Messages_ComeFromTheCommandLineOnceWhenAllowed_ThenFromTheServiceWhenItAnswersOk()
        {
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.GetCommandLineArgs()).Returns(new[]
            {
                @"C:\Messaging.exe", "/Messages='[{\"Trigger\":{\"Name\":\"smartscan_in_progress\"},\"ContentSource\":3,\"Uri\":\"https://ipm.dalrotia.com/x\"}]'"
            });
            var settings = new Mock<INotificationsSettings>();
            settings.Setup(s => s.AllowCommandLineTriggers).Returns(true);
            var provider = new MessageProvider(_service.Object, new CommandLineArgs(environment.Object, settings.Object));
            _service.SetupSequence(s => s.GetInProductMessages())
                    .Returns(new GetInProductMessagesResponse { Response = EResponse.Ok, InProductMessages = new[] { Message("av_expired") } })
                    .Returns(new GetInProductMessagesResponse { Response = EResponse.Error });

            var fromCommandLine = provider.GetMessages().ValueOr((MessageCollection)null);
            var emulated = Assert.IsType<EmulatedInProductMessage>(Assert.Single(fromCommandLine));
            Assert.Equal(("smartscan_in_progress", ContentSource.BuiltIn, "https://ipm.dalrotia.com/x"), (emulated.Trigger.Name, emulated.ContentSource, emulated.Uri));

            Assert.Equal("av_expired", provider.GetMessages().ValueOr((MessageCollection)null).Single().Trigger.Name);
            Assert.False(provider.GetMessages().HasValue());
        }

        [Fact]
        public void EachMessageIsShownFromItsOwnAddress_ExplicitOnlyOnTheCompanySite_LocalTemplateElseOnline()
        {
            var translation = new Mock<ITranslationManager>();
            translation.Setup(t => t.CurrentLanguage).Returns(new CultureInfo("fr-CA"));
            var templates = Path.Combine(@"C:\Program Files (x86)", "Dalrotia", "Security", "Templates");
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)).Returns(@"C:\Program Files (x86)");
            var files = new Mock<IFileSystemBackend>();
            files.Setup(f => f.FileExists(Path.Combine(templates, "av_expired.html"))).Returns(true);
            var languages = new LanguageConverter();
            var urls = new UrlExtractor(new ExplicitUriBuilder(translation.Object, languages),
                new LocalUriBuilder(files.Object, translation.Object, environment.Object, languages),
                new OnlineUriBuilder(translation.Object, languages));

            string Url(InProductMessage message) => urls.GetUri(message).Select(u => u.ToString()).ValueOr((string)null);

            Assert.Equal("https://ipm.dalrotia.com/offer", Url(new EmulatedInProductMessage(Trigger.Create("offer")) { Uri = "https://ipm.dalrotia.com/offer" }));
            Assert.Equal("https://www.dalrotia.com/fr-ca/product/spotlight/ipm/offer?cookiebot_off=true&utm_source=spotlight&utm_medium=product",
                Url(new EmulatedInProductMessage(Trigger.Create("offer")) { Uri = "https://ipm.dalrotia.com.example.org/offer" }));
            var local = urls.GetUri(Message("av_expired", ContentSource.Local)).ValueOr((Uri)null);
            Assert.Equal((true, "?cookiebot_off=true&utm_source=spotlight&utm_medium=product"), (local.IsFile, local.Query));
            Assert.EndsWith("/Templates/av_expired.html", local.AbsolutePath);
            Assert.Null(Url(Message("vpn_offer", ContentSource.Local)));
            Assert.Equal("https://www.dalrotia.com/fr-ca/product/spotlight/ipm/vpn_offer?cookiebot_off=true&utm_source=spotlight&utm_medium=product",
                Url(Message("vpn_offer")));
        }

        /// <summary>
        /// The container as the App builds it (its own registrations, mocks where theirs need the running
        /// app, then the exports of the assemblies it lists, here their types that load without WPF) with the
        /// core UI module its bootstrapper loads. What the messaging logic and its window factories take, and
        /// what the start resolves to reach the service, resolves; the rest of the factories' needs are WPF's.
        /// </summary>
        [Fact]
        public void WhatTheStartResolves_StandsInTheAppsContainer()
        {
            var container = UiAppContainer.Build(new[]
                {
                    "ProductLabel.dll", "Backends.dll", "Common.Utils.dll", "Common.Messaging.dll", "Common.Communication.dll", "UI.Common.dll",
                    "UI.ViewModels.dll", "UI.Views.dll", "Dalrotia.Spotlight.UI.Application.Messaging.exe", "Dalrotia.Oxygen.Common.dll",
                    "Dalrotia.Oxygen.JSInterpreter.dll", "Dalrotia.Oxygen.Ncp.dll"
                },
                c =>
                {
                    c.Register<IWindowPositioner, WindowPositioner>();
                    c.Register<Dalrotia.Spotlight.UI.ViewModels.Helper.ITaskBar, Dalrotia.Spotlight.UI.ViewModels.Helper.TaskBar>();
                    c.Register<IProcessAccess, ProcessAccess>();
                    c.Register<INativeBridge, NativeBridge>();
                    c.RegisterInstance(typeof(IScheduler), Scheduler.Default);
                });
            ((IModule)Activator.CreateInstance(Type.GetType("Dalrotia.Spotlight.Core.Ui.CoreUiModule, Spotlight.Core.Ui", true), true))
                .RegisterTypes(new DryIocContainerExtension(container));

            var started = typeof(MessagingLogic).GetConstructors().Single().GetParameters().Select(p => p.ParameterType)
                .Where(type => type != typeof(IMessagingWindowFactory))
                .Concat(new[]
                {
                    typeof(IMutexHelper), typeof(IConnectionServiceClient), typeof(INativeBridge), typeof(ITelemetryServiceClient),
                    typeof(ISettingsServiceClient), typeof(IIconExtractor), typeof(IBannerFactory), typeof(IFactory<IOneShotTimer>),
                    typeof(IFactory<IPeriodicTimer>), typeof(IFactory<INotificationModel>), typeof(IMessageHtmlValidator), typeof(IInternetConnectionFeed),
                    typeof(IFactory<INcpMessageModel, INcpMessageViewModel>), typeof(IOxygenConfiguration), typeof(INcpFeature)
                });
            Assert.All(started, service => Assert.NotNull(container.Resolve(service)));
            Assert.IsType<MessageProvider>(container.Resolve<IMessageProvider>());
            Assert.IsType<UrlExtractor>(container.Resolve<IUrlExtractor>());
        }

        private static InProductMessage Message(string trigger, ContentSource source = ContentSource.Online, Priority priority = Priority.Normal) =>
            new InProductMessage(Trigger.Create(trigger)) { ContentSource = source, Priority = priority };
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;

namespace Spotlight.Tests.UiPrograms
{
    /// <summary>
    /// A UI program's container as its App builds it: its own registrations (mocks of the translation
    /// manager and the application state where theirs need the running app), then the exports of the
    /// assemblies it lists by file name, here their types that load without WPF.
    /// </summary>
    internal static class UiAppContainer
    {
        public static IContainer Build(IEnumerable<string> files, Action<IContainer> register)
        {
            var container = new Container(Rules.Default
                .WithAutoConcreteTypeResolution()
                .WithMefAttributedModel()
                .WithoutThrowOnRegisteringDisposableTransient());
            container.RegisterInstance(typeof(ITranslationManager), new Mock<ITranslationManager>().Object);
            container.RegisterInstance(typeof(IApplicationStateFeed), new Mock<IApplicationStateFeed>().Object);
            register(container);

            container.RegisterExports(files.SelectMany(file => LoadableTypes(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))));
            return container;
        }

        /// <summary>
        /// Mono has no WPF: the types whose attributes or members need it cannot be read here.
        /// </summary>
        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            return types.Where(t =>
            {
                try
                {
                    t.GetCustomAttributes(false);
                    t.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                        .ToList().ForEach(m => m.GetCustomAttributes(false));
                    return true;
                }
                catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
                {
                    return false;
                }
            });
        }
    }
}

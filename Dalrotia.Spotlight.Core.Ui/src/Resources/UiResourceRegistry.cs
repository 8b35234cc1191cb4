/*
 * Loads a resource dictionary from a URI and adds its contents to the running application,
 * throwing when there is no Application.
 */
namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    using System;
    using System.Windows;
    using DynamicData;

    internal class UiResourceRegistry : IUiResourceRegistry
    {
        private static Application App => Application.Current;

        public void Add(Uri mergedDictionarySourceUri)
        {
            if (App == null)
            {
                throw new InvalidOperationException("App is null");
            }

            // Only the merged dictionaries nested inside the loaded file are added, not the loaded
            // dictionary itself. Resources declared directly in that file are therefore not added.
            App.Resources.MergedDictionaries.AddRange(
                new ResourceDictionary()
                {
                    Source = mergedDictionarySourceUri,
                }.MergedDictionaries);
        }
    }
}

/*
 * Registers a resource dictionary, identified by its source URI, to be merged.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    public interface IUiResourceRegistry
    {
        void Add(Uri mergedDictionarySourceUri);
    }
}

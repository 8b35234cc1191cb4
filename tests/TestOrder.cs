using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("Spotlight.Tests.UiAssemblyTypesLast", "Spotlight.Tests")]

namespace Spotlight.Tests
{
    /// <summary>
    /// Tests that read every type of the UI assemblies, as the programs' containers do. Mono has no
    /// WPF: a type it failed to load stays failed for the rest of the process, and so does each type
    /// that holds one in a field or reads it (the translation manager reads the product label's
    /// types, a view model holds its dialog), so these tests run after all others.
    /// </summary>
    [CollectionDefinition(Name)]
    public class UiAssemblyTypesCollection
    {
        public const string Name = "Reads every type of the UI assemblies";
    }

    /// <summary>xunit's own order, with the tests that read every type of the UI assemblies last.</summary>
    public class UiAssemblyTypesLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            new DefaultTestCollectionOrderer().OrderTestCollections(testCollections)
                .OrderBy(collection => collection.DisplayName == UiAssemblyTypesCollection.Name)
                .ToList();
    }
}

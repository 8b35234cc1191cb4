using System;
using System.IO;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Each resolve run gets its own file in the product's log folder, for example
    /// Resolve.Junk.20240131-101500.log.
    /// </summary>
    [ExportEx(typeof(IResolverLoggerFactory))]
    public class ResolverLoggerFactory : IResolverLoggerFactory
    {
        public ResolverLogger CreateLogger(string resolver, bool completeMode)
        {
            Directory.CreateDirectory(ProductDefinitions.LogFilePath);
            var path = Path.Combine(ProductDefinitions.LogFilePath, $"Resolve.{resolver}.{DateTime.Now:yyyyMMdd-HHmmss}.log");
            return new ResolverLogger(new StreamWriter(path, append: true), resolver, completeMode);
        }
    }
}

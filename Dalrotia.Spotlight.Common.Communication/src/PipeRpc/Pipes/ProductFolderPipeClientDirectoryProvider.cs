/*
 * Supplies the product folder as the only directory from which a pipe client's executable may run
 * to pass the signature check.
 */
namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using Dalrotia.Spotlight.Common.Utils;

    using DryIocAttributes;

    [ExportEx(typeof(IPipeClientDirectoryProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class ProductFolderPipeClientDirectoryProvider : IPipeClientDirectoryProvider
    {
        public string TrustedClientDirectory => ProductDefinitions.ProductFolder;
    }
}

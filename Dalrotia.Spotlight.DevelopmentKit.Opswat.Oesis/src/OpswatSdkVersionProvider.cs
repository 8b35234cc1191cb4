using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis
{
    public interface IOpswatSdkVersionProvider
    {
        /// <summary>
        /// Version of the SDK library in the application folder; none when it is not there.
        /// </summary>
        Maybe<IFileVersionInfo> GetCurrentVersion();
    }

    public sealed class OpswatSdkVersionProvider : IOpswatSdkVersionProvider
    {
        private const string SdkLibraryFileName = "libwaapi.dll";

        private readonly IFileVersionInfoFactory _fileVersionInfoFactory;

        public OpswatSdkVersionProvider(IFileVersionInfoFactory fileVersionInfoFactory)
        {
            _fileVersionInfoFactory = fileVersionInfoFactory;
        }

        public Maybe<IFileVersionInfo> GetCurrentVersion()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SdkLibraryFileName);
            return File.Exists(path) ? Maybe.Some(_fileVersionInfoFactory.GetFileVersionInfo(path)) : Maybe<IFileVersionInfo>.None;
        }
    }
}

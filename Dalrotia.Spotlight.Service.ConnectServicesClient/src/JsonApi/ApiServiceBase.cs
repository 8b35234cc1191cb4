/*
 * Base for backend API clients: each subclass supplies a Path, and ServiceUri appends it to the
 * configured BaseUri to form the endpoint address.
 */
#region Using Directives

using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;

using JetBrains.Annotations;

using System;

#endregion Using Directives

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   public abstract class ApiServiceBase
   {
      protected IBackendConfiguration Configuration { get; }

      protected abstract string Path { get; }

      protected ApiServiceBase([NotNull] IBackendConfiguration configuration)
      {
         Configuration = configuration;
      }

      /// <summary>
      /// Computed on each read from Configuration.BaseUri, so no URI is stored here.
      /// </summary>
      protected Uri ServiceUri
      {
         get
         {
            return Configuration.BaseUri
                                .AppendPath(Path);
         }
      }
   }
}

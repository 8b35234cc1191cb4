/*
 * Answers whether a staging operation can run and supplies the current URL parameters.
 */
using Dalrotia.Spotlight.Common.Interface.Staging;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    public interface IStagingEngine
    {
        bool CanRun(StagingOperation operation);
        IEnumerable<UrlParameter> GetParameters();
    }
}

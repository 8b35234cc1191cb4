using DryIoc;
using DryIocAttributes;
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater
{
    #region _Module

    public partial class _Module : IRegistrator
    {

    }

    #endregion

}
#region _EXPORTS_

#endregion

/*
 * Loaded is an alias of Ok; both are 0.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    public enum StatusType : int
    {
        Ok = 0,
        Loaded = Ok
    }
}

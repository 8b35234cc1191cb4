/*
 * Where an email came from; None at 0 is the default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    public enum EmailSource : int
    {
        None = 0,
        RegisteredUser = 1,
        WindowsUser = 2
    }
}

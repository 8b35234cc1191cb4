// Replaces Dalrotia.Oxygen.MtsClient.Local.Protocols.Ncp.IClientCallback: the NCP client callback the UI registers under this name; its one user (018) calls none of its members.
namespace Dalrotia.Oxygen.MtsClient.Local.Protocols.Ncp
{
    public interface IClientCallback
    {
    }
}

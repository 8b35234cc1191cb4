/*
 * Holds one security protocol's settings, with separate client and server configurations. Its
 * operations back up, restore, delete and check those settings, and each returns a bool.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    interface ISecureChannel
    {
        SecurityProtocolVersion Protocol { get; }

        ISecureChannelConfiguration Client { get; }
        ISecureChannelConfiguration Server { get; }

        bool MoveToBackup();
        bool RestoreFromBackup();
        bool Delete();
        bool HasConfiguration();
        bool HasBackup();
        bool IsSupported();
    }
}

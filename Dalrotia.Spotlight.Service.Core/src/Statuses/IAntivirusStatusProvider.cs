/*
 * Reports whether the antivirus is initializing and whether it is installed. This is separate from
 * the Systray interface of the same name.
 */
namespace Dalrotia.Spotlight.Service.Core.Statuses
{
    public interface IAntivirusStatusProvider
    {
        bool IsInitializing { get; }
        bool IsInstalled { get; }
    }
}

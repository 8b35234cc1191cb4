/*
 * Records whether the embargo has been announced and marks it as announced.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    interface IEmbargoAnnouncementStorage
    {
        bool IsEmbargoAnnounced();

        void MarkAsAnnounced();
    }
}

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    /// <summary>
    ///  A class that sends PRODUCT_EVENT of type USER_ACTIVITY_NOTIFICATION
    /// </summary>
    internal interface IUserActivityProductEventSender
    {
        void Send();
    }
}

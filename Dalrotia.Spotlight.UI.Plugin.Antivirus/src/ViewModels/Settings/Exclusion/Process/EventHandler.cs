/*
 * Generic delegate whose handlers get only the sender. Inside this namespace, EventHandler<T>
 * resolves to this delegate rather than to System.EventHandler<TEventArgs>.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    delegate void EventHandler<in TSender>(TSender sender);
}

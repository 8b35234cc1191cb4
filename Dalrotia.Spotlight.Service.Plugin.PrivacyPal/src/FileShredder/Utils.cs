/*
 * Declares the delegate for one overwrite pass: a buffer and a pass value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    public delegate void DeletionMethodPassFunc(byte[] buffer, object passVal);
}

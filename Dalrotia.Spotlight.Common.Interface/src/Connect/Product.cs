/*
 * Maps each product to a service id string through ServiceId attributes, with explicit int values
 * 0 to 12. Names and ids differ in places, for example SafeShoppingClient is asfclient and
 * PrivacyPal is glass, so the id can't be derived from the member name.
 */
namespace Dalrotia.Spotlight.Common.Interface.Connect
{
    public enum Product : int
    {
        [ServiceId("antivirus")]
        Antivirus = 0,
        [ServiceId("updater")]
        SoftwareUpdater = 1,
        [ServiceId("speedup")]
        Speedup = 2,
        [ServiceId("firewall")]
        Firewall = 3,
        [ServiceId("idscan")]
        Idscan = 4,
        [ServiceId("applockplus")]
        Applockplus = 5,
        [ServiceId("optimizer")]
        Optimizer = 6,
        [ServiceId("iot")]
        Iot = 7,
        [ServiceId("asfclient")]
        SafeShoppingClient = 8,
        [ServiceId("vpn")]
        Vpn = 9,
        [ServiceId("safesearch")]
        Safesearch = 10,
        [ServiceId("passm")]
        PasswordManager = 11,
        [ServiceId("glass")]
        PrivacyPal = 12
    }
}

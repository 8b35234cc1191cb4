/*
 * Declares an empty internal adapter class that has no members or behavior.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk {
    
    
    internal class BehaviorExclusionItemAdapter {
    }
}

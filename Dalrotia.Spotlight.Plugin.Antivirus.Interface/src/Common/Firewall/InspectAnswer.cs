/*
 * Reply to an inspection: the inspection's id and the rule action chosen for it.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public struct InspectAnswer
    {
        public int InspectId { get; set; }
        public RuleAction Action { get; set; }
    }
}

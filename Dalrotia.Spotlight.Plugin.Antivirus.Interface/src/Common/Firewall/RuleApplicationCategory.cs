/*
 * Categories for firewall rule applications, numbered from 1, so the default value 0 names no
 * category.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public enum RuleApplicationCategory
    {
        SystemCategory = 1,
        UserCategory = 2,
        Application = 3
    }
}

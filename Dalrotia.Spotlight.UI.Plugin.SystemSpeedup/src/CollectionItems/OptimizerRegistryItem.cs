/*
 * Result entry for a registry value: the value name as Name and its key in Text1.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems
{
    public class OptimizerRegistryItem : OptimizerResultItemBase
    {
        public OptimizerRegistryItem(string key, string valueName)
        {
            Name = valueName;
            Text1 = key;
        }

        public string Text1 { get; set; }
    }
}

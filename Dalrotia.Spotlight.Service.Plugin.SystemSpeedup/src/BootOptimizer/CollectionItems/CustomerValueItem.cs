/*
 * Pairs an Id with a CustomerValue key and its string value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class CustomerValueItem
    {
        public int Id { get; set; }

        public CustomerValue Key { get; set; }

        public string Value { get; set; }
    }
}

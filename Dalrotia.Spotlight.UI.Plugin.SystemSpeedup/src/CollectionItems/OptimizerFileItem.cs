/*
 * Result entry for a file: the name plus the path in Text1 and the size in Number2.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems
{
    public class OptimizerFileItem : OptimizerResultItemBase
    {
        public OptimizerFileItem(string name, string path, long size)
        {
            Name = name;
            Text1 = path;
            Number2 = size;
        }

        public string Text1 { get; set; }

        public long Number2 { get; set; }
    }
}

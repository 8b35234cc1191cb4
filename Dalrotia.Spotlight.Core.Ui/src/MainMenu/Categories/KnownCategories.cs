/*
 * Defines four shared primary categories with relative orders 1000 apart. A menu sorted by
 * RelativeOrder lists them as Status, Security, Privacy, Performance, and the values in between
 * stay free for other categories.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public static class KnownCategories
    {
        private static ICategory CreateCategory(string name, int relativeOrder)
            => new CategoryBuilder()
                .WithName(name)
                .WithRelativeOrder(relativeOrder)
                .Build();

        public static readonly ICategory Status = CreateCategory("Status", 1000);
        public static readonly ICategory Security = CreateCategory("Security", 2000);
        public static readonly ICategory Privacy = CreateCategory("Privacy", 3000);
        public static readonly ICategory Performance = CreateCategory("Performance", 4000);
    }
}

/*
 * Ready-made option lists for radio groups: a generic builder for any enum that puts a null "All"
 * entry first, plus fixed lists for post sorting and post statuses.
 */
using Board2.Shared.Enums;
using Board2.Shared.Models.Posts;
using Renrorix.Blazor.UI.Controls.Models;

namespace Board2.Blazor.ClientApp.Shared
{
    public static class AppRadioGroupSets
    {
        /// <summary>
        /// Example: an enum with members A, B and C yields four items, in order "All" (null), A, B
        /// and C. Titles come from ToString, and members are taken in Enum.GetValues order. The
        /// capacity is the member count plus one for "All".
        /// </summary>
        public static List<AppRadioGroupItem<T?>> Get<T>() where T : struct, Enum
        {
            var values = Enum.GetValues<T>();
            var items = new List<AppRadioGroupItem<T?>>(values.Length + 1)
            {
                new AppRadioGroupItem<T?>() { Title = "All", Value = null }
            };

            foreach (var value in values)
            {
                items.Add(new AppRadioGroupItem<T?>() { Title = value.ToString(), Value = value });
            }

            return items;
        }

        /// <summary>
        /// Built once. The getter returns the same list instance each time, so every caller shares
        /// it.
        /// </summary>
        public static List<AppRadioGroupItem<PostSortBy>> PostSort { get; } = new()
        {
            new AppRadioGroupItem<PostSortBy>() { Title = "Latest", Value = PostSortBy.Latest },
            new AppRadioGroupItem<PostSortBy>() { Title = "Top Rated", Value = PostSortBy.TopRated },
            new AppRadioGroupItem<PostSortBy>() { Title = "Most Viewed", Value = PostSortBy.MostViewed },
        };

        /// <summary>
        /// Its null option is titled "Null", unlike the "All" title that Get uses for null.
        /// </summary>
        public static List<AppRadioGroupItem<PostStatus?>> PostStatuses { get; } = new()
        {
            new AppRadioGroupItem<PostStatus?>() { Title = "Null", Value = null },
            new AppRadioGroupItem<PostStatus?>() { Title = "Posted", Value = PostStatus.Posted },
            new AppRadioGroupItem<PostStatus?>() { Title = "Created", Value = PostStatus.Created },
            new AppRadioGroupItem<PostStatus?>() { Title = "Deleted", Value = PostStatus.Deleted },
            new AppRadioGroupItem<PostStatus?>() { Title = "Error", Value = PostStatus.Error },
        };
    }
}

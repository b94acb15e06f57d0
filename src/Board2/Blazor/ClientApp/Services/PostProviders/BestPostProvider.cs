/*
 * Supplies posts ranked by a chosen sort order within a time window, using the root search.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class BestPostProvider : PostProviderBase
{
    public enum TimeRange
    {
        Daily = 10,
        Weekly = 20,
        Monthly = 30,
        AllTime = 50,
    }
    public PostSortBy Sort { get; set; } = PostSortBy.TopRated;
    public TimeRange Time { get; set; } = TimeRange.Weekly;

    public BestPostProvider(IServiceScopeFactory factory) : base(factory)
    {
    }

    protected override int ProviderId => (int)PostProviderId.Best;

    public override string HumanName => "Best posts";
    protected override string GetNavData()
    {
        // Joins the integer values of sort and time with a pipe, so the part after the pipe is 20
        // for Weekly and 30 for Monthly.
        return $"{(int)Sort}|{(int)Time}";
    }

    public override Task<SearchPostsResponse?> Search(IPostSearchService service, SearchPostsRequest request)
    {
        // The sort and the day window are set on the CloneModel result, not on the request passed
        // in.
        var copy = request.CloneModel();
        copy.SortBy = Sort;
        // Daily gives 1 day and Monthly 30, AllTime leaves PostedFromDays null, and Weekly or any
        // other value falls through to 7.
        copy.PostedFromDays = Time switch
        {
            TimeRange.Daily => 1,
            TimeRange.Monthly => 30,
            TimeRange.AllTime => null,
            _ => 7
        };
        return service.SearchRoot(copy);
    }
}

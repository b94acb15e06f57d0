/*
 * Registers the client side of the API: one shared HttpClient and the browser storage as
 * singletons, then IApiClient and one scoped client class per service interface. The three generic
 * interfaces are registered as open generics, so resolving ICommentService<PostComment> builds
 * CommentServiceClient<PostComment>, whose route is CommentService-PostComment.
 */
using Board2.API.Clients;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Interfaces.Tags;
using LibApplicationStorage.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.API;

/// <summary>
/// Relative routes such as api/TagService/Get resolve against baseAddress by Uri rules, so the base
/// should end in a slash. A base ending in /app/ yields /app/api/..., while one ending in /app
/// drops that segment and yields /api/.... Because the HttpClient is a singleton, every scoped
/// client shares its default headers.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the API's HttpClient (one for the app, so the bearer header set on sign-in goes
    /// with every call), the browser storage, IApiClient and a client class per service interface.
    /// </summary>
    public static IServiceCollection AddClientApi(this IServiceCollection services, string baseAddress) => services
        .AddSingleton(_ => new HttpClient { BaseAddress = new Uri(baseAddress) })
        .AddSingleton<IApplicationStorage, BrowserApplicationStorage>()
        .AddScoped<IApiClient, ApiClient>()
        .AddScoped<IAccountService, AccountServiceClient>()
        .AddScoped<IContactService, ContactServiceClient>()
        .AddScoped<IPlaylistSearchService, PlaylistSearchServiceClient>()
        .AddScoped<IPlaylistService, PlaylistServiceClient>()
        .AddScoped<IPostModerationService, PostModerationServiceClient>()
        .AddScoped<IPostReportService, PostReportServiceClient>()
        .AddScoped<IPostSearchService, PostSearchServiceClient>()
        .AddScoped<IPostService, PostServiceClient>()
        .AddScoped<IPostSuggestionsService, PostSuggestionsServiceClient>()
        .AddScoped<IPostUserActionService, PostUserActionServiceClient>()
        .AddScoped<IPostUserSearchesService, PostUserSearchesServiceClient>()
        .AddScoped<ISiteDynamicMetaService, SiteDynamicMetaServiceClient>()
        .AddScoped<ITagService, TagServiceClient>()
        .AddScoped<ITagSubscriptionService, TagSubscriptionServiceClient>()
        .AddScoped<IUserAttributeService, UserAttributeServiceClient>()
        .AddScoped<IUserDataService, UserDataServiceClient>()
        .AddScoped<IUserFeedService, UserFeedServiceClient>()
        .AddScoped<IUserLimitationsService, UserLimitationsServiceClient>()
        .AddScoped<IWebCallbackService, WebCallbackServiceClient>()
        .AddScoped<ITagBlacklistService, TagBlacklistServiceClient>()
        .AddScoped<ITagGroupService, TagGroupServiceClient>()
        .AddScoped(typeof(IUserService<>), typeof(UserServiceClient<>))
        .AddScoped(typeof(IUserRelationService<>), typeof(UserRelationServiceClient<>))
        .AddScoped(typeof(ICommentService<>), typeof(CommentServiceClient<>));
}

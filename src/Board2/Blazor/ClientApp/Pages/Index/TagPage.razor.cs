/*
 * Tag page that loads three things each time its route parameter is set: the tag named in the
 * route, the signed-in user's subscription state for it, and the tag's owning user. Each result is
 * cached in CacheState under keys built from the tag value. A single HomePostProvider is created
 * once and pointed at whichever tag is current. Subscribe and Unsubscribe call the subscription
 * service and update the local state. After a successful subscribe or any completed unsubscribe,
 * they refresh the app-wide list of active subscriptions. Anonymous users are sent to
 * authentication instead. Error records a missing tag or a load failure.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Pages.Index.Components;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Modals.Admin;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Tags;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Models.Toast;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace Board2.Blazor.ClientApp.Pages.Index;

[Route("/tag/{TagValue}")]
public partial class TagPage : ComponentBase
{
    /// <summary>
    /// Bound from the /tag/{TagValue} route segment. Every cache key below is built from this
    /// value.
    /// </summary>
    [Parameter, EditorRequired] public required string TagValue { get; set; }

    [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
    [Inject] public required ITagService TagService { get; set; }
    [Inject] public required CacheState CacheState { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required IUserDataService UserDataService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required ITagSubscriptionService TagSubscriptionService { get; set; }
    [Inject] public required IToastService ToastService { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }

    public bool IsLoading { get; set; }

    public Tag Tag { get; set; }

    public User TagUser { get; set; }

    public Exception Error { get; set; }

    public HomePostProvider PostProvider { get; set; }

    /// <summary>
    /// Starts as Empty and is set back to Empty after an unsubscribe.
    /// </summary>
    public TagSubscriptionStateDto SubscriptionState { get; set; } = TagSubscriptionStateDto.Empty;


    /// <summary>
    /// Error and TagUser are cleared first so values from a previously shown tag do not remain.
    /// SubscriptionState is not cleared, so when no user is signed in it keeps its earlier value.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        try
        {
            var user = UserStateService.GetUser();
            Error = null;
            TagUser = null;

            // For example, TagValue "news" reads or fills the cache entry "/tag_news".
            Tag = await CacheState.Get("/tag_" + TagValue,
                async () => await TagService.Get(TagValue));


            // A missing tag returns early, leaving PostProvider as it was. The finally block still
            // runs the base call.
            if (Tag == null)
            {
                Error = new Exception("Tag not found");
                return;
            }

            // The state and owner lookups each have their own try block. A failure in either is
            // only logged, and the posts still load.
            try
            {
                if (user != null)
                {
                    // The key includes the user id, for example "/tag/state/news/7", so each user
                    // gets a separate cached state.
                    SubscriptionState = await CacheState.Get(
                        "/tag/state/" + TagValue + "/" + user.Id,
                        async () => await TagSubscriptionService.GetState(
                            Tag.Id,
                            user.Id));
                }
                
            }
            catch (Exception e)
            {
                Console.WriteLine($"{nameof(TagPage)}->{nameof(OnParametersSetAsync)}->get_tag_sub_state : {e.Message}");
            }


            try
            {
                // The owner id comes from the tag itself, so this key uses only the tag value.
                if (Tag.UserId.HasValue)
                {
                    TagUser = await CacheState.Get("/tag/user/" + TagValue,
                        async () => await UserDataService.Get(Tag.UserId.Value));
                }

            }
            catch (Exception e)
            {
                Console.WriteLine($"{nameof(TagPage)}->{nameof(OnParametersSetAsync)}->get_user_from_tag : {e.Message}");
            }

            // The provider is created only once per component instance. Later parameter changes
            // reuse it, set the new tag and call Reset.
            if (PostProvider == null)
            {
                PostProvider = new HomePostProvider(ServiceScopeFactory);
                PostProvider.SelectedTag = Tag.Value;
            }
            else
            {
                PostProvider.SelectedTag = Tag.Value;
                PostProvider.Reset();
            }
        }
        catch (Exception e)
        {
            // Any other failure, for example from TagService, is stored in Error rather than
            // propagated.
            Error = e;
        }
        finally
        {
            await base.OnParametersSetAsync();
        }
    }

    /// <summary>
    /// Needs a loaded Tag. IsLoading is cleared in finally, including when the limit is reached and
    /// the method returns early.
    /// </summary>
    public async Task Subscribe()
    {
        if (Tag == null)
            return;

        var user = UserStateService.GetUser();
        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        try
        {
            IsLoading = true;
            var subRes = await TagSubscriptionService.Subscribe(Tag.Id, user.Id);

            // The returned state is applied before the result type is checked, so it also updates
            // when the limit is reached.
            SubscriptionState = subRes.State;

            if (subRes.Type == TagSubscribeResultType.LimitReached)
            {
                ToastService.ShowError("Tag subscription limit reached");
                return;
            }

            if (subRes.Type == TagSubscribeResultType.Success)
            {
                ToastService.Show(new ToastData()
                {
                    Type = ToastType.Success,
                    LinkText = "View Subscriptions",
                    LinkUrl = "/subscriptions",
                    Text = "You subscribed to the tag '" + Tag.Value + "'"
                });

                // Only a successful subscribe refreshes the shared subscription list.
                await ReloadActiveSubscriptions();
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    public void ShowRelatedTags()
    {
        if (Tag == null) return;

        DialogService.ShowRelatedTags(Tag);
    }

    private void OpenEditTagDialog()
    {
        if (Tag == null) return;

        DialogService.Open<EditTagDialog, Tag>(Tag, new ModalContainerOptions()
        {
            Size = ModalContainerOptionsSize.Medium,
        });
    }

    /// <summary>
    /// No result is inspected here. If the call throws, the state reset and the reload are both
    /// skipped and an error toast is shown instead.
    /// </summary>
    public async Task Unsubscribe()
    {
        if (Tag == null)
            return;

        var user = UserStateService.GetUser();
        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        try
        {
            IsLoading = true;
            await TagSubscriptionService
                .Unsubscribe(
                    Tag.Id,
                    user.Id);

            SubscriptionState = TagSubscriptionStateDto.Empty;

            await ReloadActiveSubscriptions();
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Replaces the static App.ActiveTagSubscriptions with the user's current list. Failures are
    /// only logged, so a subscribe or unsubscribe that has already succeeded is not reported as an
    /// error.
    /// </summary>
    private async Task ReloadActiveSubscriptions()
    {
        try
        {
            var user = UserStateService.GetUser();
            if (user == null) return;

            App.ActiveTagSubscriptions = await TagSubscriptionService.GetActiveSubscriptions(user.Id);
        }
        catch (Exception e)
        {
            Console.WriteLine($"{nameof(TagPage)}->{nameof(ReloadActiveSubscriptions)} : {e.Message}");
        }
    }
}

/*
 * Code-behind for the page that shows one post moderation item chosen by the route Id, lets a
 * signed-in user vote it up or down, and moves between items. Each time parameters are set, the
 * moderation model and the current user's vote are read through CacheState under Id-based keys.
 * The votes provider is created once and then re-pointed and reset for later Ids, so moving to
 * Next or Prev reuses the same component. IsLoading is shared by loading and voting, and MakeVote
 * refuses to run while it is true. After a vote, only the up and down counts of the loaded model
 * are refreshed from the service; the rest of the model is not reloaded.
 */
using System;
using System.Threading.Tasks;
using Auth.Common.App;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Pages.Moderation.Dialogs;
using Board2.Blazor.ClientApp.Services;
using Board2.Shared;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Moderation;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Pages.Moderation
{
    [Route("/post/moderation/{Id:int}")]
    public partial class PostModerationPage : ComponentBase
    {
        #region Props

        /// <summary>
        /// Bound from the {Id:int} route segment; a new value while on the page makes Blazor run
        /// OnParametersSetAsync again.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        #endregion

        #region Services

        [Inject] public required IPostModerationService PostModeration { get; set; }
        [Inject] public required CacheState CacheState { get; set; }
        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required IToastService ToastService { get; set; }
        [Inject] public required IDialogService DialogService { get; set; }
        [Inject] public required NavigationManager NavigationManager { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Created on the first load and kept for later Id changes; see OnParametersSetAsync.
        /// </summary>
        public PostModerationVotesProvider? VotesProvider { get; set; }
        public PostModerationModel? Model { get; set; }
        /// <summary>
        /// The current user's vote on this item, or null when none is loaded; it decides which vote
        /// button is styled Primary.
        /// </summary>
        public PostModerationVote? Vote { get; set; }

        public bool IsLoading { get; set; }
        /// <summary>
        /// Holds the exception caught while loading in OnParametersSetAsync.
        /// </summary>
        public Exception? Ex { get; set; }
        public bool IsEdit { get; set; }

        private string VoteDownTitle
        {
            get
            {
                // Falls back to 0 before Model is loaded, so the label reads "Vote down (0)".
                var votes = Model?.Current.VotesDown ?? 0;
                return $"Vote down ({votes})";
            }
        }

        private string VoteUpTitle
        {
            get
            {
                var votes = Model?.Current.VotesUp ?? 0;
                return $"Vote up ({votes})";
            }
        }

        private void Edit()
        {
            IsEdit = true;
        }

        /// <summary>
        /// Primary only when the user's vote is Down; with no vote or an Up vote the button uses
        /// Border.
        /// </summary>
        private AppButtonStyle GetVoteDownBtnStyle()
        {
            if (Vote != null && Vote.Type == PostModerationVoteType.Down) return AppButtonStyle.Primary;
            return AppButtonStyle.Border;
        }

        private AppButtonStyle GetVoteUpBtnStyle()
        {
            if (Vote != null && Vote.Type == PostModerationVoteType.Up){
                return AppButtonStyle.Primary;
            }
            return AppButtonStyle.Border;
        }

        private void NavigateBack()
        {
            NavigationManager.NavigateTo("/community/moderation");
        }

        protected override async Task OnParametersSetAsync()
        {
            // Set before the awaits so MakeVote ignores clicks while the item loads; the finally
            // block clears it even if a fetch throws.
            IsLoading = true;
            try
            {
                // The key includes Id so each item has its own cache entry; the lambda is the
                // source CacheState uses to produce the model.
                Model = await CacheState.Get($"/moderation_post/{Id}", async () =>
                {
                    return await PostModeration.GetModel(Id);
                });
                
                var currentUser = UserStateService.GetUser();

                // Anonymous users get no vote lookup, and Vote is left untouched for them.
                if (currentUser != null)
                {
                    Vote = await CacheState.Get($"/moderation_post_vote/{Id}", async () =>
                    {
                        return await PostModeration.GetUserVote(Id, currentUser.Id);
                    });
                }

                // The same component instance is reused across items on this route, so an existing
                // provider gets the new Id and an awaited Reset instead of being recreated.
                if (VotesProvider == null)
                {
                    VotesProvider = new PostModerationVotesProvider(PostModeration, Id);
                }
                else
                {
                    VotesProvider.Id = Id;
                    await VotesProvider.Reset();
                }
            }
            catch (Exception ex)
            {
                Ex = ex;
            }
            finally
            {
                IsLoading = false;
            }

            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Set post moderation status like approved or rejected
        /// </summary>
        private void OpenSetStatusDialog()
        {
            DialogService.ChangePostModerationStatus(Id);
        }

        /// <summary>
        /// Reject post moderation with reason message
        /// </summary>
        private void OpenRejectPostModerationDialog()
        {
            DialogService.RejectPostModeration(Id);
        }

        /// <summary>
        /// Set post moderation status - Approved
        /// </summary>
        private async Task Approve()
        {
            // Errors become a toast; Model is not reloaded here, so the shown data stays as it was
            // loaded.
            try
            {
                await PostModeration.SetStatus(Id, PostModerationStatus.Approved);
                ToastService.ShowInfo("Status was changed");
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex);
            }
        }

        private void NavigateToPost()
        {
            // PostId may be null, in which case there is no post to open and nothing happens.
            if (Model == null || Model.Current.PostId == null)
            {
                return;
            }
            
            NavigationManager.NavigateTo($"/post/{Model.Current.PostId}");
        }
        
        private void NavigateToNext()
        {
            if (Model?.Next == null)
            {
                return;
            }
            
            // Builds this page's own route, so Blazor keeps the component and OnParametersSetAsync
            // loads the new Id.
            NavigationManager.NavigateTo($"/post/moderation/{Model.Next.Id}");
        }

        private void NavigateToPrev()
        {
            if (Model?.Prev == null)
            {
                return;
            }
            NavigationManager.NavigateTo($"/post/moderation/{Model.Prev.Id}");
        }

        private async Task MakeVote(PostModerationVoteType type)
        {
            // Blocks a vote while the item is loading or while an earlier vote is still in flight.
            if (IsLoading)
            {
                return;
            }
            
            var currentUser = UserStateService.GetUser();
            if (currentUser == null)
            {
                // Anonymous users are sent to sign in instead of voting.
                NavigationManager.NavigateToAuth();
                return;
            }
            IsLoading = true;

            try
            {
                // The service returns the saved vote, which replaces Vote so the button styles
                // follow it.
                Vote = await PostModeration.Vote(Id, currentUser.Id, type);
                ToastService.ShowInfo("Your vote has been accepted");
                
                if (Model != null)
                {
                    // Only the vote counts are copied from the fresh record. For example, if the
                    // service now reports VotesUp 5, VoteUpTitle becomes "Vote up (5)".
                    var updated = await PostModeration.Get(Id);

                    Model.Current.VotesDown = updated.VotesDown;
                    Model.Current.VotesUp = updated.VotesUp;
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

        #endregion
    }
}

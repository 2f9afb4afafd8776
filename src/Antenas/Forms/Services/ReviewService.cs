/*
 * Decides when to ask the user for an app review, spacing requests at least seven days apart
 * through a date kept in Preferences and honoring a permanent opt-out flag. On UWP the user first
 * confirms in a dialog, and declining sets the opt-out; other platforms call the native review
 * request directly.
 */
using Acr.UserDialogs;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Antenas.Forms.Services
{
    public class ReviewService : IReviewService
    {
        private const string AppRateKey = "LastAppRateCheck";
        private const string AppRateDontAskAgainKey = "AppRateDontAskAgain";
        private readonly INativeReviewService _nativeReviewService;

        public ReviewService(INativeReviewService nativeReviewService)
        {
            _nativeReviewService = nativeReviewService;
        }

        public async Task AskForReview()
        {
            if (Preferences.Get(AppRateDontAskAgainKey, false))
            {
                return;
            }

            DateTime lastDateAppRate;
            // The first call only schedules: it stores now plus seven days and shows nothing.
            // Example: a first call on day 0 stores day 7, and a call on day 8 prompts and stores
            // day 15.
            if (Preferences.ContainsKey(AppRateKey))
            {
                lastDateAppRate = Preferences.Get(AppRateKey, DateTime.MinValue);
            }
            else
            {
                lastDateAppRate = DateTime.Now + TimeSpan.FromDays(7);
                Preferences.Set(AppRateKey, lastDateAppRate);
            }

            if (lastDateAppRate < DateTime.Now)
            {
                if (DeviceInfo.Platform == DevicePlatform.UWP)
                {
                    if(await UserDialogs.Instance.ConfirmAsync(AppResources.PleaseRateUsMessage, AppResources.PleaseRateUsTitle, AppResources.PleaseRateUsYes, AppResources.PleaseRateUsNo))
                    {
                        await _nativeReviewService.RequestReview(false);
                    } else
                    {
                        Preferences.Set(AppRateDontAskAgainKey, true);
                    }
                }
                else
                {
                    await _nativeReviewService.RequestReview(false);                   
                }
                // Runs after every prompt whatever the answer, so requests come at most once per
                // seven days.
                Preferences.Set(AppRateKey, DateTime.Now + TimeSpan.FromDays(7));
            }
        }
    }
}

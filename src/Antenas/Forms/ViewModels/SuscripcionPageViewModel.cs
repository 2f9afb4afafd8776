/*
 * Backs the subscription page: it shows the subscription price, starts the remove-ads purchase,
 * restores purchases, and opens the privacy policy and terms of use in the browser. Purchase and
 * restore both finish by asking the ads service to recheck billing and then reading AdsVisible.
 * They treat the page as done, showing a success alert and going back, only when the check
 * completed and ads are now hidden.
 */
using System;
using System.Windows.Input;

using Antenas.Forms.Resources;
using Antenas.Forms.Services;

using Prism.Navigation;

using Xamarin.Forms;

using Antenas.Forms.Interfaces;

using Acr.UserDialogs;

using Prism.Services;
using Xamarin.Essentials;

namespace Antenas.Forms.ViewModels
{
	public class SuscripcionPageViewModel : ViewModelBase
	{
		private readonly IAdsService _adsService;
		private readonly IPageDialogService _pageDialogService;
		private readonly IInAppBillingHelper _inAppBillingHelper;

		public SuscripcionPageViewModel(INavigationService navigationService,
										IAdsService adsService,
										IPageDialogService pageDialogService,
										IInAppBillingHelper inAppBillingHelper) : base(navigationService)
		{
			_adsService = adsService;
			_pageDialogService = pageDialogService;
			// Placeholder shown until OnNavigatedTo replaces it with the price from the billing
			// helper.
			ValorSuscripcion = "---";

			_inAppBillingHelper = inAppBillingHelper;
			
		}

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
			base.OnNavigatedTo(parameters);

			ValorSuscripcion = await _inAppBillingHelper.ObtenerValorSuscripcion();
		}

        private ICommand _quitarPublicidadCommand;
		public ICommand QuitarPublicidadCommand =>
		  _quitarPublicidadCommand ?? (_quitarPublicidadCommand = new Command(async () =>
		  {
			  var success = await _adsService.Comprar(PurchaseType.RemoveAds);

			  if (success)
			  {
				  // The result says whether the check completed, not whether ads are visible; a
				  // failed check, or ads still visible, ends without any message.
				  var visible = await _adsService.CheckAdsVisible();
				  if (visible && !_adsService.AdsVisible)
				  {
					  await _pageDialogService.DisplayAlertAsync(AppResources.TitleSuccess, AppResources.SubscriptionThanks, "Ok");
					  await NavigationService.GoBackAsync();
				  }
			  }
		  }));

		private ICommand _politicaPrivacidadCommand;
		public ICommand PoliticaPrivacidadCommand =>
		  _politicaPrivacidadCommand ?? (_politicaPrivacidadCommand = new Command(async () =>
		  {
			  await Browser.OpenAsync(AppResources.PrivacyPolicyUrl, BrowserLaunchMode.SystemPreferred);
		  }));

		private ICommand _terminosDeUsoCommand;
		public ICommand TerminosDeUsoCommand =>
			_terminosDeUsoCommand ?? (_terminosDeUsoCommand = new Command(async () =>
		{
			await Browser.OpenAsync(AppResources.TermsOfUseUrl, BrowserLaunchMode.SystemPreferred);
		}));

		private ICommand _restaurarComprasCommand;
		public ICommand RestaurarComprasCommand =>
			_restaurarComprasCommand ?? (_restaurarComprasCommand = new Command(async () =>
		{
			// Stored before the check runs, whatever its result.
			Preferences.Set("ApplePurchased", true);
			var visible = await _adsService.CheckAdsVisible();
			// Three outcomes: a completed check with ads hidden means success, a completed check
			// with ads still visible means no active subscription, and a failed or skipped check
			// means a verification error.
			if (visible)
			{
				if (!_adsService.AdsVisible)
				{
					await _pageDialogService.DisplayAlertAsync(AppResources.TitleSuccess, AppResources.PurchasesRestoredSuccessfully, "Ok");
					await NavigationService.GoBackAsync();
				}
				else
				{
					await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.SubscriptionNotActive, "Ok");
				}
			}
			else
			{
				await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.PurchasesVerificationError, "Ok");
			}

		}));

		private string _valorSuscripcion;
		public string ValorSuscripcion
		{
			get => _valorSuscripcion;
			set => SetProperty(ref _valorSuscripcion, value);
		}
	}
}

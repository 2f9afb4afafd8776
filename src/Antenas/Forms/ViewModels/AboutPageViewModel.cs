/*
 * Backs the About page with three commands that hand off to the device. One dials a fixed phone
 * number, one opens a mail client with a fixed address, and one opens the maps app at fixed
 * coordinates. Each command catches any exception from its platform call and reports it through
 * the injected dialog service, using its own localized message.
 */
using Prism.Navigation;
using System;
using System.Windows.Input;
using Antenas.Forms.Resources;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Antenas.Forms.ViewModels
{
    public class AboutPageViewModel : ViewModelBase
    {
        private readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// Backing fields for the commands. Each stays null until its property is first read, and
        /// after that the same Command instance is returned on every read.
        /// </summary>
        private ICommand _llamarCommand, _emailCommand, _mapaCommand;

        public AboutPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService)
        {
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// Dialing goes through Xamarin.Essentials PhoneDialer, which throws on devices that cannot
        /// place calls; the catch turns that into an alert instead of a crash.
        /// </summary>
        public ICommand LlamarCommand => _llamarCommand ?? (_llamarCommand = new Command(async () =>
                                        {
                                            try
                                            {
                                                PhoneDialer.Open("+56200000000");
                                            }
                                            catch (Exception)
                                            {
                                                await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.NoSePudoLlamar, AppResources.Ok);
                                            }
                                        }));

        public ICommand EmailCommand => _emailCommand ?? (_emailCommand = new Command(async () =>
                                        {
                                            try
                                            {
                                                // The mailto URI is opened only if some app reports
                                                // it can handle it. When none can, nothing happens
                                                // and no alert appears, because the alert is shown
                                                // only for exceptions.
                                                if (await Launcher.CanOpenAsync("mailto:contacto@empresa.example"))
                                                    await Launcher.OpenAsync("mailto:contacto@empresa.example");
                                            }
                                            catch (Exception)
                                            {
                                                await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.NoSePudoEnviarEmail, AppResources.Ok);
                                            }
                                        }));

        public ICommand MapaCommand => _mapaCommand ?? (_mapaCommand = new Command(async () =>
                                       {
                                           try
                                           {
                                               // Latitude comes first, then longitude; the options
                                               // set the name the maps app shows for this place.
                                               var location = new Location(-33.4489, -70.6693);
                                               var options = new MapLaunchOptions { Name = "Empresa Ejemplo" };

                                               await Map.OpenAsync(location, options);
                                           }
                                           catch (Exception)
                                           {
                                               await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.NoSePudoAbrirMapas, AppResources.Ok);
                                           }
                                       }));
    }
}

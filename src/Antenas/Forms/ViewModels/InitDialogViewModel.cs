/*
 * Runs the startup dialog: it initializes the data store with retries, then downloads logos, and
 * finally closes itself by navigating back. Both phases feed one progress value split in halves:
 * initialization fills 0 to 0.5 and the logo download fills 0.5 to 1.
 */
using Antenas.Forms.Interfaces;
using Antenas.Forms.Resources;
using Prism.Navigation;
using Prism.Services;
using System;
using Xamarin.Essentials;

namespace Antenas.Forms.ViewModels
{
    public class InitDialogViewModel : ViewModelBase
    {
        private string _mensaje;
        private double _progreso;

        private readonly IDataService _dataService;
        private readonly IPageDialogService _pageDialogService;

        public InitDialogViewModel(INavigationService navigationService, IDataService dataService, IPageDialogService pageDialogService) : base(navigationService)
        {
            _dataService = dataService;
            _pageDialogService = pageDialogService;
        }

        public string Mensaje { get => _mensaje; set => SetProperty(ref _mensaje, value); }

        public double Progreso { get => _progreso; set => SetProperty(ref _progreso, value); }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // The cache is used unless the caller passes an ignorarCache flag, and the same flag
            // is forwarded to both data service calls.
            var ignorarCache = false;
            if (parameters.ContainsKey("ignorarCache"))
                ignorarCache = (bool)parameters["ignorarCache"];

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Progreso = 0.0;
                Mensaje = AppResources.InicializandoBaseDatos;
            });

            var hecho = false;
            // Repeats initialization until it succeeds or the user declines a retry. On decline a
            // warning is shown and the loop still ends, so the logo download below runs even when
            // initialization never succeeded.
            while (!hecho)
            {
                try
                {
                    await _dataService.Inicializar((porc) =>
                    {
                        // Maps the service's fraction onto the first half of the bar; for example,
                        // porc 0.4 gives 0.2.
                        MainThread.InvokeOnMainThreadAsync(() => Progreso = porc * 0.5);
                    }, ignorarCache);
                    hecho = true;
                }
                catch (Exception)
                {
                }

                // Any exception from Inicializar is swallowed above and only leaves hecho false,
                // which leads to the retry prompt here.
                if (!hecho)
                {
                    var reintentar = await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.ErrorInicializacion, AppResources.Reintentar, AppResources.Cancelar);
                    if (!reintentar)
                    {
                        await _pageDialogService.DisplayAlertAsync(AppResources.Advertencia, AppResources.AppNoInicializada, AppResources.Ok);
                        hecho = true;
                    }
                }
            }

            await MainThread.InvokeOnMainThreadAsync(() => Progreso = 0.5);
            Mensaje = AppResources.DescargandoLogos;

            await _dataService.DescargarLogos(async porc =>
            {
                // Second half of the bar: porc 0.4 gives 0.5 + 0.2 = 0.7, and porc 1 reaches 1.0.
                await MainThread.InvokeOnMainThreadAsync(() => Progreso = 0.5 + porc * 0.5);
            }, ignorarCache);

            // Navigating back closes the dialog once both phases are done.
            await MainThread.InvokeOnMainThreadAsync(async () => await NavigationService.GoBackAsync());
        }
    }
}

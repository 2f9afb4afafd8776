/*
 * Drives the main map screen: on first initialization it loads offline data and starts background
 * logo and data refreshes, and on each navigation to the page it runs PostInitialize off the UI
 * thread. PostInitialize reads saved preferences and decides whether to use device location. It
 * then either centers the map on the current position through CheckLocation, or falls back to a
 * saved last position or the country's default coordinates, sending the user to preferences when
 * no country is set. Map centering and UI refresh go out as MessagingCenter messages, and
 * LoadAntenasBbox queries the API for antennas in the visible rectangle.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Navigation;
using System.Collections.Generic;
using Xamarin.Essentials;
using Antenas.Forms.Models;
using System.Threading.Tasks;
using Antenas.Forms.Interfaces;
using System;
using Antenas.Forms.Resources;
using System.Collections.Concurrent;
using Prism.Services;
using System.Text.Json;
using Antenas.Forms.ApiClient;
using System.Linq;
using Antenas.Model.Models;
using System.Threading;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace Antenas.Forms.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        private readonly ILocationService _locationService;
        private readonly IReviewService _reviewService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAntenasApiRestClient _client;
        private readonly IDataService _dataService;
        private string _paisSeleccionado;
        /// <summary>
        /// Last position read by CheckLocation. The background country lookup reads it again, so it
        /// must be set before that lookup starts.
        /// </summary>
        private Location _ultimaPosicion;
        /// <summary>
        /// Optional operator filters read from preferences in PostInitialize and passed unchanged
        /// to the antenna query; they are null when the preference was never stored.
        /// </summary>
        private string _mcc, _mnc;
        /// <summary>
        /// Starts as OpenCellId. PostInitialize restores the saved value, and CheckLocation
        /// switches it to Chile when the detected country is CL.
        /// </summary>
        private Origen _origenSeleccionado = Origen.OpenCellId;

        /// <summary>
        /// Set to true when CheckLocation sends the user to the system settings screen, and back to
        /// false once permission is granted. While it is true, a failed location check in
        /// PostInitialize does not turn off location services and skips the fallback prompts.
        /// </summary>
        public bool ToPostInitialize;

        public IAdsService AdsService { get; private set; }

        /// <summary>
        /// Current map center, set by the paths in PostInitialize and CheckLocation; it is null
        /// until one of them sets it.
        /// </summary>
        public LatLng CentroGps { get; private set; }

        public string PaisSeleccionado { get => _paisSeleccionado; set => SetProperty(ref _paisSeleccionado, value); }

        public Origen OrigenSeleccionado { get => _origenSeleccionado; set => SetProperty(ref _origenSeleccionado, value); }

        public MainPageViewModel(INavigationService navigationService, ILocationService locationService, IAdsService adsService, IReviewService reviewService, IDataService dataService, IPageDialogService pageDialogService, IAntenasApiRestClient client) : base(navigationService)
        {
            Title = AppResources.AppTitle;

            _locationService = locationService;
            AdsService = adsService;
            _reviewService = reviewService;
            _pageDialogService = pageDialogService;
            _client = client;

            _dataService = dataService;
        }

        public async Task PostInitialize()
        {
            // Location services default to on. The stored flag is turned off further down when a
            // location check fails outside the settings round trip.
            var locSvc = Preferences.Get("ServiciosUbicacion", true);

            if (Preferences.ContainsKey("Pais"))
                PaisSeleccionado = Preferences.Get("Pais", string.Empty);
            else
                PaisSeleccionado = null;

            // Origin is stored as its integer value, so it is cast back to the enum here.
            if (Preferences.ContainsKey("Origen"))
                OrigenSeleccionado = (Origen)Preferences.Get("Origen", (int)Origen.OpenCellId);
            else
                OrigenSeleccionado = Origen.OpenCellId;

            _mcc = Preferences.Get("Mcc", null);
            _mnc = Preferences.Get("Mnc", null);

            // Everything below runs on the main thread because it shows dialogs, requests
            // permissions and navigates.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                bool ret = false;
                if (locSvc)
                {
                    object exObj = null;
                    try
                    {
                        ret = await _locationService.CheckPrerequisites();
                    }
                    catch (NativeLocationServicesException exLocNat)
                    {
                        exObj = exLocNat;
                    }
                    catch (Exception exLoc)
                    {
                        exObj = exLoc;
                    }

                    // Only an exception disables location for this run, and the flag is not
                    // persisted here. Without an exception, the boolean from CheckPrerequisites is
                    // replaced by CheckLocation's result below.
                    switch (exObj)
                    {
                        // Native location errors show their own message, while any other exception
                        // gets the generic text.
                        case NativeLocationServicesException exLoc:
                            await _pageDialogService.DisplayAlertAsync(AppResources.Error, exLoc.Message, AppResources.Ok);
                            locSvc = false;
                            break;

                        case Exception exLoc:
                            await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.LocationGenericError, AppResources.Ok);
                            locSvc = false;
                            break;
                    }
                }

                //servicios ok
                if (locSvc)
                {
                    object exObj = null;
                    try
                    {
                        // ret is true only when a position was found and the map centered; a
                        // missing country is then asked for through preferences.
                        ret = await CheckLocation();

                        //falta el pais? se solicita por la interfaz de preferencias
                        if (ret && string.IsNullOrEmpty(PaisSeleccionado))
                        {
                            await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.ElegirPais, AppResources.Ok);
                            await NavigationService.NavigateAsync("PreferenciasPage");
                        }
                    }
                    catch (NativeLocationServicesException exLoc)
                    {
                        exObj = exLoc;
                    }
                    catch (Exception ex)
                    {
                        // Other failures are only reported to crash tracking, with no alert. ret
                        // then keeps the value CheckPrerequisites returned.
                        Crashes.TrackError(ex);
                    }

                    switch (exObj)
                    {
                        case NativeLocationServicesException exLoc:
                            Crashes.TrackError(exLoc);
                            // Falls back to the generic location text when the exception message
                            // is empty.
                            var msg = !string.IsNullOrEmpty(exLoc.Message) ? exLoc.Message : AppResources.LocationError;
                            await _pageDialogService.DisplayAlertAsync(AppResources.Error, msg, AppResources.Ok);
                            break;
                    }

                    if (!ret)
                    {
                        // Skipped while the user is in the settings screen, so location stays
                        // enabled in preferences during the permission round trip.
                        if (!ToPostInitialize)
                        {
                            // Persisting false makes later runs skip the location check and use
                            // the saved last position or the country default.
                            Preferences.Set("ServiciosUbicacion", false);

                            if (string.IsNullOrEmpty(PaisSeleccionado))
                            {
                                await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.ElegirPais, AppResources.Ok);
                                await NavigationService.NavigateAsync("PreferenciasPage");
                            }
                            else
                            {
                                await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.LocationError, AppResources.Ok);
                                // The country default is used only when both coordinates were
                                // stored; they are read as floats.
                                if (Preferences.ContainsKey("PaisDefaultLat") && Preferences.ContainsKey("PaisDefaultLng"))
                                {
                                    var lat = Preferences.Get("PaisDefaultLat", 0.0f);
                                    var lng = Preferences.Get("PaisDefaultLng", 0.0f);

                                    CentroGps = new LatLng(lat, lng);
                                    CentrarMapa(CentroGps, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //falta el pais? se solicita por la interfaz de preferencias
                    if (string.IsNullOrEmpty(PaisSeleccionado))
                    {
                        await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.ElegirPais, AppResources.Ok);
                        await NavigationService.NavigateAsync("PreferenciasPage");
                    }

                    // The last position is stored as JSON of a LatLng. If parsing fails, the error
                    // is reported and this path does not center the map.
                    var ultleer = Preferences.Get("UltimaUbicacion", string.Empty);
                    if (!string.IsNullOrEmpty(ultleer))
                    {
                        try
                        {
                            var ldeser = JsonSerializer.Deserialize<LatLng>(ultleer);
                            if (ldeser != null)
                            {
                                CentroGps = ldeser;
                                CentrarMapa(CentroGps, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
                    }
                    else if (Preferences.ContainsKey("PaisDefaultLat") && Preferences.ContainsKey("PaisDefaultLng"))
                    {
                        var lat = Preferences.Get("PaisDefaultLat", 0.0f);
                        var lng = Preferences.Get("PaisDefaultLng", 0.0f);

                        CentroGps = new LatLng(lat, lng);
                        CentrarMapa(CentroGps, true);
                    }
                }
                // The review prompt is requested at the end of the main-thread work, after
                // whichever path above finishes without throwing.
                await _reviewService.AskForReview();
            });
        }

        /// <summary>
        /// Returns true only when permission is granted and a position was obtained. A null
        /// position or an exception returns false and is recorded in analytics or crash tracking.
        /// </summary>
        public async Task<bool> CheckLocation()
        {
            var perm = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (perm != PermissionStatus.Granted)
            {
                // Permission is requested only when it is not already granted. If the user still
                // refuses and then accepts the prompt, the settings screen opens and false is
                // returned at once; declining the prompt falls through to the final return false.
                perm = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                if (perm != PermissionStatus.Granted)
                {
                    Analytics.TrackEvent("LocationNotGranted");
                    var go = await _pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.LocationPermissionSettings, AppResources.Ok, AppResources.Cancelar);
                    if (go)
                    {
                        ToPostInitialize = true;
                        AppInfo.ShowSettingsUI();
                        return false;
                    }
                }
            }

            if (perm == PermissionStatus.Granted)
            {
                ToPostInitialize = false;
                // step records how far the attempt got and is attached to analytics events. 1
                // means reading the position failed, 2 that it came back null, 3 that the country
                // lookup failed, and 4 that sending UpdateUI failed.
                int step = 0;
                try
                {
                    step = 1;
                    _ultimaPosicion = await _locationService.ObtenerUbicacion();
                    step = 2;
                    if (_ultimaPosicion != null)
                    {
                        CentroGps = new LatLng(_ultimaPosicion.Latitude, _ultimaPosicion.Longitude);
                        CentrarMapa(CentroGps, true);

                        //solo si corresponde
                        step = 3;
                        // Country detection runs only when no country is selected yet. It tries
                        // platform geocoding first and the API's geocoder only if that gave
                        // nothing.
                        if (string.IsNullOrEmpty(_paisSeleccionado))
                        {
                            await Task.Run(async () =>
                            {
                                var country = string.Empty;
                                try
                                {
                                    var placemarks = await Geocoding.GetPlacemarksAsync(_ultimaPosicion.Latitude, _ultimaPosicion.Longitude);
                                    var placemark = placemarks?.FirstOrDefault();
                                    if (placemark != null)
                                        country = placemark.CountryCode;
                                }
                                catch (Exception ex)
                                {
                                    Crashes.TrackError(ex);
                                }

                                if (string.IsNullOrEmpty(country))
                                {
                                    try
                                    {
                                        var geo = await _client.GeocodeAsync(_ultimaPosicion.Latitude, _ultimaPosicion.Longitude);
                                        if (geo?.Value != null)
                                            country = geo.Value.CountryCode;
                                    }
                                    catch (Exception ex)
                                    {
                                        Crashes.TrackError(ex);
                                    }
                                }

                                if (!string.IsNullOrEmpty(country))
                                {
                                    // A detected code is kept only if the data service knows it.
                                    // Otherwise the selection stays empty and PostInitialize sends
                                    // the user to preferences.
                                    if (_dataService.GetPais(country) != null)
                                    {
                                        PaisSeleccionado = country;
                                        Preferences.Set("Pais", PaisSeleccionado);

                                        // For CL the origin switches to Origen.Chile and is saved,
                                        // so later antenna queries pass it.
                                        if (PaisSeleccionado == "CL")
                                        {
                                            OrigenSeleccionado = Origen.Chile;
                                            Preferences.Set("Origen", (int)Origen.Chile);
                                        }
                                    }
                                }

                                // Marked as initialized after every lookup attempt, whether or not
                                // a country was found.
                                Preferences.Set("Inicializado", true);
                            });
                        }

                        step = 4;
                        // UpdateUI is sent before returning true so listeners can refresh with the
                        // new center and country.
                        MessagingCenter.Send(this, "UpdateUI");
                        return true;
                    }
                    Analytics.TrackEvent("LocationNull", new Dictionary<string, string>() { { "step", step.ToString() } });
                }
                catch (NativeLocationServicesException exLoc)
                {
                    Analytics.TrackEvent("CheckLocationNativeException", new Dictionary<string, string>() { { "step", step.ToString() } });
                    Crashes.TrackError(exLoc);
                }
                catch (Exception ex)
                {
                    Analytics.TrackEvent("CheckLocationException", new Dictionary<string, string>() { { "step", step.ToString() } });
                    Crashes.TrackError(ex);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Offline data is loaded before anything else. The logo download and refresh then run on
        /// the thread pool without being awaited, so Initialize returns before they finish.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            await _dataService.InicializarOffline();

            _ = Task.Run(async () =>
            {
                // Null means no progress is reported; false is the same cache flag InitDialog
                // passes as ignorarCache.
                await _dataService.DescargarLogos(null, false);
                await _dataService.Refrescar(false);
            });
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // PostInitialize runs on the thread pool and switches to the main thread itself. Prism
            // also calls this when returning to the page, so it repeats after coming back from
            // PreferenciasPage.
            _ = Task.Run(async () => await PostInitialize());
        }

        public string GetLogo(string mcc, string mnc)
        {
            var mccmnc = _dataService.GetMccMnc(mcc, mnc);
            // Returns null when no MccMnc entry matches the pair.
            return mccmnc?.Logo;
        }

        /// <summary>
        /// SetHome is passed through in the message, and every call in this class sets it to true.
        /// </summary>
        void CentrarMapa(LatLng loc, bool setHome = false) =>
            MessagingCenter.Send(this, "CentrarMapa", new CentrarMapaMessage() { Location = loc, SetHome = setHome });

        public async Task<IEnumerable<Antena>> LoadAntenasBbox(
            LatLng location,
            LLRect bounds,
            CancellationToken token
        )
        {
            // The two corners may arrive in either order, so min and max are taken per axis. For
            // nw.lat -33.40 and se.lat -33.50, south is -33.50 and north is -33.40.
            var south = bounds.nw.lat < bounds.se.lat ? bounds.nw.lat : bounds.se.lat;
            var west = bounds.nw.lng < bounds.se.lng ? bounds.nw.lng : bounds.se.lng;
            var north = bounds.nw.lat > bounds.se.lat ? bounds.nw.lat : bounds.se.lat;
            var east = bounds.nw.lng > bounds.se.lng ? bounds.nw.lng : bounds.se.lng;

            // Arguments go in west, south, east, north order. mccMncId is left null, so filtering
            // comes from the country, origin and saved MCC/MNC.
            var lista = await _client.AntenasCercanasAsync(
                west,
                south,
                east,
                north,
                PaisSeleccionado,
                mccMncId: null,
                origen: (int)OrigenSeleccionado,
                mcc: _mcc,
                mnc: _mnc,
                cancellationToken: token
            );

            // Each result's MccMncId is resolved locally to fill MCC, MNC and operator, which stay
            // null when no entry matches. Id, MccMncId, Latitud and Longitud are read with .Value,
            // so each result must carry them.
            return lista.Value.Select(a => new { a, mccmnc = _dataService.GetMccMnc(a.MccMncId.Value) }).Select(a => new Antena { Id = a.a.Id.Value, Mcc = a.mccmnc?.Mcc, Mnc = a.mccmnc?.Mnc, Operador = a.mccmnc?.Operator, Descripcion = a.a.Descripcion, Location = new LatLng(a.a.Latitud.Value, a.a.Longitud.Value) });
        }

        /// <summary>
        /// Navigation commands are created on first read and then reused.
        /// </summary>
        ICommand _comprarCommand, _aboutCommand, _preferenciasCommand;

        public ICommand ComprarCommand => _comprarCommand ?? (_comprarCommand = new Command(async () =>
        {
            await NavigationService.NavigateAsync("SuscripcionPage");
        }));

        public ICommand AboutCommand => _aboutCommand ?? (_aboutCommand = new Command(async () =>
        {
            await NavigationService.NavigateAsync("AboutPage");
        }));

        public ICommand PreferenciasCommand => _preferenciasCommand ?? (_preferenciasCommand = new Command(async () =>
        {
            await NavigationService.NavigateAsync("PreferenciasPage");
        }));
    }
}

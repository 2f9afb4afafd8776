/*
 * Shows mobile antennas as pins on a Mapsui map. After a viewport change has settled, it loads the
 * antennas inside the visible box through the view model and redraws all the pins on the main
 * thread. Each pin icon is a base antenna bitmap with the operator's logo drawn into its circle,
 * encoded as PNG and cached per MCC/MNC pair. Several fields are shared across these steps.
 * `_lastLatLng` stops a reload while the center is unchanged, and is forgotten after a failure or
 * a forced refresh. The map is built by `CreateMap`, and icon resources by `CargarIconoAntena`,
 * before any pin is drawn. Messages from the view model and the location service recenter the map,
 * force a refresh or move the location marker, and ads are attached when the page appears.
 */
#pragma warning disable 105
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Antenas.Forms.Controls;
using Antenas.Forms.Extensions;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using Antenas.Forms.Resources;
using Antenas.Forms.Services;
using Antenas.Forms.ViewModels;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Rendering.Skia;
using Mapsui.Utilities;
using Mapsui.Widgets;
using Mapsui.Widgets.ScaleBar;
using Mapsui.Widgets.Zoom;
using Microsoft.AppCenter.Crashes;
using Prism.Mvvm;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Location = Xamarin.Essentials.Location;
using Map = Mapsui.Map;

namespace Antenas.Forms.Views {
    public partial class MainPage {
        /// <summary>
        /// Both are set by `CreateMap`, which adds this in-memory layer above the tile layer.
        /// </summary>
        private ILayer layerAntenas;
        private MemoryProvider providerAntenas;

        /// <summary>
        /// Cast from `BindingContext` in the constructor, so the XAML must already have set a
        /// `MainPageViewModel` there.
        /// </summary>
        private readonly MainPageViewModel _vm;
        public const double DEFAULT_LAT = -33.444615;
        public const double DEFAULT_LNG = -70.653523;
        private readonly Mutex    _mutex = new Mutex();
        /// <summary>
        /// Center used for the last load. `ProcesarMapCenterChanged` skips loading when the
        /// viewport center equals it exactly, so a failed load or the `RefrescarMapa` message
        /// replace it with a fresh `LatLng` to force the next load.
        /// </summary>
        private LatLng            _lastLatLng = new LatLng(DEFAULT_LAT, DEFAULT_LNG);
        /// <summary>
        /// The first time a load fills exactly 100 pins, no toast is shown. Every later time, the
        /// limit toast appears.
        /// </summary>
        private bool              _firstShot = true;
        CancellationTokenSource cancel;
        // For Ads
        AdControlView ad;
        /// <summary>
        /// Static, so it outlives the page instance. Once it is true, `OnAppearing` attaches ads at
        /// once instead of after the delay.
        /// </summary>
        public static bool AdsInitialized;

        public MainPage() {
            InitializeComponent();
            // Must be set before `CargarIconoAntena`, which reads the base icon from this
            // assembly's embedded resources.
            assembly = typeof(MainPage).GetTypeInfo().Assembly;
            _vm = (MainPageViewModel)BindingContext;
            CargarIconoAntena();

            // Starts the location marker at a default position until a `SetLocation` message
            // brings a real one.
            Mapa.MyLocationLayer.UpdateMyLocation(new Mapsui.UI.Forms.Position(), false);

            Mapa.PinClicked += Mapa_PinClicked;
            // Creating the map also creates `providerAntenas` and `layerAntenas`.
            Mapa.Map = CreateMap();
            // Viewport events pass only after 0.5 s without a new one. `Scan` then cancels the
            // previous token and pairs a new source with the event, so only the latest refresh
            // keeps a live token. For example, with pans at 0 s and 0.3 s, one refresh fires near
            // 0.8 s, and a later pan cancels that refresh's token so its results are dropped.
            Observable.FromEventPattern<PropertyChangedEventArgs>(Mapa.Viewport, "ViewportChanged")
                .Throttle(TimeSpan.FromSeconds(0.5))
                .Scan(
                    new { cts = new CancellationTokenSource(), mp = default(System.Reactive.EventPattern<PropertyChangedEventArgs>) },
                    (previous, newObj) => {
                        previous.cts.Cancel();
                        return new { cts = new CancellationTokenSource(), mp = newObj };
                    }
                )
                .Subscribe(async e => await RefrescarAntenas(e.cts.Token));
            // Center map to last center.
            LatLng lc = null;
            // Restores the saved center. Malformed JSON is swallowed and falls through to the
            // default center.
            if (Preferences.ContainsKey("UltimaUbicacion")) {
                try {
                    lc = JsonSerializer.Deserialize<LatLng>(Preferences.Get("UltimaUbicacion", string.Empty));
                } catch (Exception){
                    // NoOp
                }
            }
            lc ??= new LatLng(DEFAULT_LAT, DEFAULT_LNG);
            // `SetHome` also places the location marker at the restored center.
            CentrarMapa(new CentrarMapaMessage{ Location = lc, SetHome = true });

            MessagingCenter.Subscribe<MainPageViewModel>(this, "UpdateUI", sender => {
                MainThread.BeginInvokeOnMainThread(() => UpdateUI());
            });
            // Recentered from mainpageviewmodel
            MessagingCenter.Subscribe<MainPageViewModel, CentrarMapaMessage>(this, "CentrarMapa", (model, msg) => CentrarMapa(msg));
            MessagingCenter.Subscribe<MainPageViewModel>(this, "RefrescarMapa", async model => {
                // A fresh token that nothing cancels lets this refresh run to the end, independent
                // of the throttled viewport pipeline. The last center is forgotten, so the pins are
                // reloaded even when the map has not moved.
                _lastLatLng = new LatLng();
                await RefrescarAntenas(new CancellationTokenSource().Token);
            });

            // Only the location marker moves. The map view keeps its current center.
            MessagingCenter.Subscribe<ILocationService, Location>(this, "SetLocation", (model, loc) => {
                MainThread.InvokeOnMainThreadAsync(() => {
                    var position = new Mapsui.UI.Forms.Position(loc.Latitude, loc.Longitude);
                    Mapa.MyLocationLayer.UpdateMyLocation(position, false);
                });
            });
        }

        /// <summary>
        /// A null result (no viewport, an unchanged center, cancellation or failure) leaves the
        /// current pins in place. Otherwise pins are rebuilt on the main thread, since `LlenarMapa`
        /// touches the view.
        /// </summary>
        private async Task RefrescarAntenas(CancellationToken token) {
            IEnumerable<Antena> antenas = null;
            try {
                antenas = await ProcesarMapCenterChanged(token);
            } catch (Exception ex) {
                // A failed load forgets the last center, so a later refresh at the same position
                // loads again; a cancelled one leaves it to the newer refresh.
                if (!token.IsCancellationRequested) {
                    _lastLatLng = new LatLng();
                    Crashes.TrackError(ex);
                }
            }

            if (antenas != null) {
                Device.BeginInvokeOnMainThread(() => LlenarMapa(antenas));
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            if (ad == null)
            {
                if (!AdsInitialized)
                {
                    cancel = new CancellationTokenSource();

                    // On first show, ads are attached after a 2 s delay on a background task and
                    // then marshalled back to the main thread.
                    Task.Run(async () => {
                        // Add a delay, because LoadAds with GDPR dialog is crashing the app in iOS.
                        await Task.Delay(2000, cancel.Token);
                        Device.BeginInvokeOnMainThread(LoadAds);
                    });
                }
                else
                {
                    LoadAds();
                }
            }
            // The flag is cleared before `PostInitialize` starts, so later appearances do not run
            // it again. It runs off the UI thread.
            if (_vm.ToPostInitialize) {
                _vm.ToPostInitialize = false;
                Task.Run(() => _vm.PostInitialize());

            }
        }

        /// <summary>
        /// Places the ad in row 1 of `Container` and binds its visibility to
        /// `AdsService.AdsVisible` on the page's binding context.
        /// </summary>
        private void LoadAds()
        {
            ad = new AdControlView {
                HorizontalOptions = DeviceInfo.Platform == DevicePlatform.UWP ? LayoutOptions.CenterAndExpand : LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(ad, 1);

            ad?.SetBinding(IsVisibleProperty, "AdsService.AdsVisible");
            Container?.Children.Add(ad);

            AdsInitialized = true;
        }

        private void UpdateUI() {
            // Update UI for location changes
            Mapa.MyLocationEnabled = true;
            Mapa.IsMyLocationButtonVisible = true;
        }

        /// <summary>
        /// Always runs on the main thread, because callers include messaging callbacks. A usable
        /// `Location` wins over `Bounds`, and when neither is set only the home marker may change.
        /// </summary>
        public void CentrarMapa(CentrarMapaMessage args) {
            Device.BeginInvokeOnMainThread(() => {
                if (args.SetHome) {
                    var position = new Mapsui.UI.Forms.Position(args.Location.lat, args.Location.lng);
                    Mapa.MyLocationLayer.UpdateMyLocation(position, false);
                }

                // Lat/Lng has priority over Bounds.
                if (args.Location?.IsNull() == false) {
                    // Center map
                    var p = SphericalMercator.FromLonLat(args.Location.lng, args.Location.lat);
                    // Index 16 of the map's resolution list fixes the zoom used when centering on
                    // a point.
                    Mapa.Navigator.NavigateTo(p, Mapa.Map.Resolutions[16]);
                } else if (args.Bounds != null) {
                    // Recenter map using bounding box
                    Mapa.Navigator.NavigateTo(args.Bounds);
                }
            });
        }

        private void Mapa_PinClicked(object sender, Mapsui.UI.Forms.PinClickedEventArgs e) {
            e.Pin.ShowCallout();
            e.Handled = true;
        }

        /// <summary>
        /// EPSG:3857 matches the `SphericalMercator` coordinates passed to the navigator in
        /// `CentrarMapa`.
        /// </summary>
        public Map CreateMap() {
            var map = new Map {
                CRS = "EPSG:3857", // Projected Coordinate Systems (string, e.g. "EPSG:3857")
                Transformation = new MinimalTransformation() // Needed for performance boost. Using Srid proj4 ("+proj=longlat +ellps=WGS84 +datum=WGS84 +towgs84=0,0,0,0,0,0,0 +no_defs") is not that fast.
            };
            // Tile servers: http://wiki.openstreetmap.org/wiki/Tile_servers
            // Donate: https://donations.openstreetmap.org/
            // Usage Policy: https://operations.osmfoundation.org/policies/tiles/
            map.Layers.Add(OpenStreetMap.CreateTileLayer());
            map.Widgets.Add(new ScaleBarWidget(map) {TextAlignment = Alignment.Center, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top});
            map.Widgets.Add(new ZoomInOutWidget {MarginX = 20, MarginY = 40});

            providerAntenas = new MemoryProvider();
            layerAntenas = new MemoryLayer {DataSource = providerAntenas};
            map.Layers.Add(layerAntenas);

            return map;
        }

        /// <summary>
        /// Returns null when nothing should be redrawn. It records the new center before loading,
        /// so a repeated event at the same spot does not load again while this one runs.
        /// </summary>
        async Task<IEnumerable<Antena>> ProcesarMapCenterChanged(CancellationToken token) {
            if (Mapa.Viewport == null)
                return null;

            var center = Mapa.Viewport.Center.ToLatLng();
            if (center.lat == _lastLatLng.lat && center.lng == _lastLatLng.lng) {
                return null;
            }

            _lastLatLng = center;

            // The center is saved only when the `ServiciosUbicacion` preference is off (it
            // defaults to on). The constructor reads it back on the next start.
            if (!Preferences.Get("ServiciosUbicacion", true)) {
                Preferences.Set("UltimaUbicacion", JsonSerializer.Serialize(center));
            }

            var boundingBox = Mapa.Viewport.Extent;
            var list = (await _vm.LoadAntenasBbox(center, boundingBox.ToLLRect(), token)).ToList();
            // A load cancelled while running throws, and one cancelled after it ended returns null,
            // so a newer refresh is the only one that replaces the pins.
            if (list == null || token.IsCancellationRequested)
                return null;

            if (_vm.CentroGps != null) {
                foreach (Antena a in list) {
                    // The distance from the GPS center is stored in whole meters, truncated; for
                    // example, 1.2345 km becomes 1234.
                    var distanceInKm = Location.CalculateDistance(_vm.CentroGps.lat, _vm.CentroGps.lng, a.Location.lat, a.Location.lng, DistanceUnits.Kilometers);
                    a.Distancia = (int)(distanceInKm * 1000);

                }
            }
            return list;
        }

        /// <summary>
        /// `_mutex` keeps the clearing and refilling of `Mapa.Pins` as one step. The zoom is read
        /// once and sets the pin scale for the whole batch.
        /// </summary>
        public void LlenarMapa(IEnumerable<Antena> antenas) {
            _mutex.WaitOne();
            var zoom = Mapa.Viewport.Resolution.ToZoomLevel();

            Mapa.Pins.Clear();
            byte[] logo;
            int counter = 0;
            foreach (var item in antenas) {
                counter++;
                logo = GetPin(item.Mcc, item.Mnc);
                float scale; // Size of pin
                // Pin scale grows with zoom. For example, zoom 15.5 fails the 17 and 16 checks,
                // passes `>= 15` and gets 0.6, while anything below 14 gets 0.2.
                if (zoom >= 17) {
                    scale = 0.9f;
                } else if (zoom >= 16) {
                    scale = 0.75f;
                } else if (zoom >= 15) {
                    scale = 0.6f;
                }
                else if (zoom >= 14) {
                    scale = 0.4f;
                } else {
                    scale = 0.2f;
                }

                // Crear el pin
                var pin = new Mapsui.UI.Forms.Pin {
                    Type = Mapsui.UI.Forms.PinType.Icon,
                    Label = $"{item.Mcc}-{item.Mnc}: {item.Operador}",
                    Position = new Mapsui.UI.Forms.Position(item.Location.lat, item.Location.lng),
                    Icon = logo,
                    Address = item.Descripcion,
                    Scale = scale
                };
                pin.Anchor = new Point(0, 0);
                pin.Callout.Title = item.Operador ?? string.Empty;
                pin.Callout.Subtitle = $"{item.Descripcion}{Environment.NewLine}{item.DistanciaFormat}";
                pin.Callout.Type = CalloutType.Detail;
                // The callout's vertical anchor follows the pin scale: 32 × 0.75 = 24 at zoom 16.
                pin.Callout.Anchor = new Point(5, 32 * pin.Scale); // Set anchor at bottom of callout, just over the pin.
                Mapa.Pins.Add(pin);
            }

            _mutex.ReleaseMutex();

            // A batch of exactly 100 pins is treated as hitting the result limit, and only that
            // count triggers the toast logic.
            if (counter == 100) {
                if (!_firstShot) {
                    var toastConfig = new ToastConfig(AppResources.LimiteExcedido) {Position = ToastPosition.Top, Duration = TimeSpan.FromSeconds(5)};
                    Acr.UserDialogs.UserDialogs.Instance.Toast(toastConfig);
                }
                _firstShot = false;
            }
        }

        // Iconos logos y otros

        private Assembly assembly;
        /// <summary>
        /// Size of the canvas each pin is drawn on. `logoInfo`, `logoPath` and the logo offset are
        /// all derived from it.
        /// </summary>
        private const float iconoAntenaWidth = 128f;
        private const float iconoAntenaHeight = 128f;
        private SKBitmap iconoAntena;
        private SKImageInfo         logoInfo;
        private SKPath              logoPath;
        const float logoScale = 0.6f;
        /// <summary>
        /// `pins` holds the finished PNG bytes per MCC/MNC pair, so each icon is composed once.
        /// `logos` is consulted by `GetBitmapLogo` before it reads a file.
        /// </summary>
        private Dictionary<(string mcc, string mnc), byte[]> pins = new Dictionary<(string, string), byte[]>();
        private Dictionary<string, SKBitmap> logos = new Dictionary<string, SKBitmap>();

        /// <summary>
        /// Must run before `GetPin`. That method draws `iconoAntena` and relies on `logoInfo` and
        /// `logoPath` being set here.
        /// </summary>
        public void CargarIconoAntena() {
            using (var stream = assembly.GetManifestResourceStream("Antenas.Forms.Images.antena_xx.png"))
                iconoAntena = SKBitmap.Decode(stream);

            // Pre-alocate per-frame objects for the logo, to boost performance.
            logoInfo = new SKImageInfo((int)iconoAntenaWidth, (int)iconoAntenaHeight) { AlphaType = SKAlphaType.Premul };

            logoPath = new SKPath();
            // A circle of radius 37.4 centered at (64, 64) is the area the operator logo is
            // clipped to.
            logoPath.AddCircle(iconoAntenaWidth / 2, iconoAntenaHeight / 2, 37.4f, SKPathDirection.Clockwise);
        }

        /// <summary>
        /// Decodes the logo from the cache's logos directory and scales it to 76×76 in ARGB4444,
        /// close to 128 × `logoScale` = 76.8. Returns null when the file does not exist.
        /// </summary>
        SKBitmap GetBitmapLogo(string logo) {
            if (logos.ContainsKey(logo))
                return logos[logo];

            var fn = Path.Combine(FileSystem.CacheDirectory, DataService.LOGOS_DIR, logo);
            if (File.Exists(fn)) {
                using var image = SKBitmap.Decode(fn);
                var scaled = new SKBitmap(76, 76, SKColorType.Argb4444, SKAlphaType.Premul);
                image.ScalePixels(scaled, SKFilterQuality.Medium);
                return scaled;
            }

            return null;
        }

        /// <summary>
        /// Composes the pin for an operator. When the view model has no logo name, or the logo file
        /// is absent, the plain base icon is encoded and cached for that pair.
        /// </summary>
        byte[] GetPin(string mcc, string mnc) {
            if (pins.ContainsKey((mcc, mnc)))
                return pins[(mcc, mnc)];

            string logo = _vm.GetLogo(mcc, mnc);

            // Create a offscreen SKBitmap and SKCanvas to draw on
            // Crear un nuevo bitmap a partir de iconoAntena y colocar el logo de la operadora en el centro del circulo.
            using SKBitmap pinBitmap = new SKBitmap(logoInfo);
            using SKCanvas canvas = new SKCanvas(pinBitmap);
            // Create anti-aliased paint
            using var paint = new SKPaint {IsAntialias = true};

            // Clear bitmap with transparent
            canvas.Clear();

            // Dibuj el pin base que es un circulo verde con una antena.
            canvas.DrawBitmap(iconoAntena, 0, 0, paint);

            // Si hay logo para la operadora, dibujarlo
            if (logo != null) {
                var lb = GetBitmapLogo(logo);
                if (lb != null) {
                    // After clipping to the circle, `SKBlendMode.Src` fills the circle interior
                    // with opaque white, so the logo sits on white instead of the base icon's
                    // drawing.
                    canvas.ClipPath(logoPath, SKClipOperation.Intersect, false);
                    canvas.DrawColor(SKColors.White, SKBlendMode.Src);
                    // Centers the logo: (128 − 76.8) / 2 = 25.6 pixels from the left and top
                    // edges.
                    var off = (iconoAntenaWidth - (iconoAntenaWidth * logoScale)) / 2;
                    canvas.DrawBitmap(lb, new SKPoint(off, off), paint);
                }
            }

            // Create an image from the offscreen SKBitmap an encode as PNG  in a SKData
            using SKImage image = SKImage.FromBitmap(pinBitmap);
            using SKData dataEncoded = image.Encode(SKEncodedImageFormat.Png, 100);
            // Keep bytes in a dictionary for performance.
            pins[(mcc, mnc)] = dataEncoded.ToArray();
            // Later calls for the same MCC/MNC pair return this cached array without drawing
            // again.
            return pins[(mcc, mnc)];
        }
    }
}

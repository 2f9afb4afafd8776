// Stand-in for the Android phone: starts the app with the Android head's AndroidInitializer,
// raises its lifecycle as Android does, answers alerts and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Antenas.Forms;
using Antenas.Forms.Controls;
using Antenas.Forms.Droid;
using Antenas.Forms.Extensions;
using Prism.Ioc;
using Mapsui.Projection;
using Mapsui.UI.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public class Opciones
    {
        public string Datos = "phone-data";
        public string Api;
        public string Gps = "none";
        public string Permiso = "granted";

        public static Opciones Leer(string[] args)
        {
            var o = new Opciones();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": o.Datos = args[i + 1]; break;
                    case "--api": o.Api = args[i + 1]; break;
                    case "--gps": o.Gps = args[i + 1]; break;
                    case "--permission": o.Permiso = args[i + 1]; break;
                    default: throw new ArgumentException($"opción desconocida: {args[i]}");
                }
            }
            return o;
        }
    }

    public class Anfitrion : IDisposable
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly HiloUI _ui;
        private readonly List<AlertArguments> _alertas = new List<AlertArguments>();
        private App _app;
        private Page _mostrada;

        /// <summary>Quiet time after which the screen counts as settled.</summary>
        public TimeSpan Calma { get; set; } = TimeSpan.FromSeconds(1.5);

        public Anfitrion(Opciones opciones)
        {
            var carpeta = System.IO.Path.GetFullPath(opciones.Datos);
            System.IO.Directory.CreateDirectory(carpeta);
            Telefono.Carpeta = carpeta;
            MonkeyCache.FileStore.Barrel.Carpeta = carpeta;
            // Started after the folders are set, so the app's work on it and what that work starts keep them.
            _ui = new HiloUI();
            Telefono.HiloPrincipal = _ui;
            Telefono.Permiso = PermissionStatus.Denied;
            Telefono.Respuesta = opciones.Permiso == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;
            Gps(opciones.Gps);
            if (opciones.Api != null)
            {
                var api = opciones.Api.TrimEnd('/');
                Constantes.ApiUrl = new Uri(api);
                Constantes.LogosUrl = api + "/Images/Logos/";
            }

            _ui.Ejecutar(() =>
            {
                Device.PlatformServices = new Servicios(_ui);
                DependencyService.Register<ISystemResourcesProvider, RecursosSistema>();
                // Android would draw a dialog; here the alert is only queued and printed, and it
                // stays open until an accept or cancel command answers it.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (pagina, args) =>
                {
                    lock (_alertas) _alertas.Add(args);
                    Console.WriteLine($"alert: {args.Title} | {args.Message}" + (args.Accept != null ? $" [{args.Accept}]" : "") + (args.Cancel != null ? $" [{args.Cancel}]" : ""));
                });
            });
        }

        /// <summary>Android launches the app: the activity loads it, then it starts and its page appears.</summary>
        public void Iniciar()
        {
            _ui.Ejecutar(() =>
            {
                // App is built directly, so the Essentials, popup and dialog Init calls that
                // MainActivity.OnCreate makes on Android do not run here.
                _app = new App(new AndroidInitializer());
                _app.SendStart();
            });
            Asentar();
        }

        public void Dispose()
        {
            _ui.Ejecutar(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                _app?.Container?.Resolve<Antenas.Forms.Interfaces.ILocationService>()?.Detener();
            });
            _ui.Detener();
        }

        /// <summary>Runs one command of the user and returns false for quit.</summary>
        public bool Ejecutar(string linea)
        {
            var partes = linea.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0) return true;
            var resto = partes.Length > 1 ? partes[1].Trim() : string.Empty;
            switch (partes[0])
            {
                case "quit":
                    return false;
                case "screen":
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(resto, Inv)));
                    break;
                case "accept":
                case "cancel":
                    Responder(partes[0] == "accept");
                    break;
                case "gps":
                    Gps(resto);
                    break;
                case "permission":
                    Telefono.Permiso = Telefono.Respuesta = resto == "granted" ? PermissionStatus.Granted : PermissionStatus.Denied;
                    break;
                case "sleep":
                    _ui.Ejecutar(() =>
                    {
                        _mostrada?.SendDisappearing();
                        _mostrada = null;
                        _app.SendSleep();
                    });
                    break;
                case "resume":
                    _ui.Ejecutar(() => _app.SendResume());
                    break;
                default:
                    _ui.Ejecutar(() => EnPantalla(partes[0], resto));
                    break;
            }
            Asentar();
            return true;
        }

        private void EnPantalla(string comando, string resto)
        {
            var pagina = Mostrada();
            var elementos = Elementos(pagina).ToList();
            switch (comando)
            {
                // Unlike a real tap, only the Command runs: a toolbar item's or button's Clicked
                // and a gesture's Tapped handlers are not raised.
                case "tap":
                    var item = pagina.ToolbarItems.FirstOrDefault(t => t.Text == resto);
                    if (item != null) { item.Command?.Execute(item.CommandParameter); return; }
                    var boton = elementos.OfType<Button>().FirstOrDefault(b => b.Text == resto);
                    if (boton != null) { boton.Command?.Execute(boton.CommandParameter); return; }
                    var etiqueta = elementos.OfType<Label>().FirstOrDefault(l => l.Text == resto && l.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                    if (etiqueta == null) throw new ArgumentException($"nada que tocar: {resto}");
                    foreach (var g in etiqueta.GestureRecognizers.OfType<TapGestureRecognizer>())
                        g.Command?.Execute(g.CommandParameter);
                    return;
                case "pick":
                    var pick = resto.Split(new[] { ' ' }, 2);
                    var picker = elementos.OfType<Picker>().ElementAt(int.Parse(pick[0], Inv) - 1);
                    var texto = pick.Length > 1 ? pick[1] : string.Empty;
                    var indice = picker.Items.IndexOf(texto);
                    if (indice < 0) throw new ArgumentException($"no está en la lista: {texto}");
                    picker.SelectedIndex = indice;
                    return;
                case "switch":
                    var sw = resto.Split(' ');
                    elementos.OfType<Switch>().ElementAt(int.Parse(sw[0], Inv) - 1).IsToggled = sw[1] == "on";
                    return;
                case "back":
                    // When no page takes the back press, Android closes the activity; here the app
                    // keeps running and only a line is printed.
                    if (_app.MainPage.SendBackButtonPressed() == false)
                        Console.WriteLine("device: back leaves the app");
                    return;
                case "map":
                    var m = resto.Split(' ').Select(s => double.Parse(s, Inv)).ToArray();
                    var mapa = elementos.OfType<MapView>().First();
                    mapa.Navigator.NavigateTo(SphericalMercator.FromLonLat(m[1], m[0]), mapa.Map.Resolutions[(int)m[2]]);
                    return;
                case "pin":
                    var vista = elementos.OfType<MapView>().First();
                    vista.SendPinClicked(vista.Pins[int.Parse(resto, Inv) - 1]);
                    return;
                default:
                    throw new ArgumentException($"comando desconocido: {comando}");
            }
        }

        private void Responder(bool aceptar)
        {
            AlertArguments alerta;
            lock (_alertas)
            {
                alerta = _alertas.FirstOrDefault();
                if (alerta == null) throw new InvalidOperationException("no hay ninguna alerta abierta");
                _alertas.RemoveAt(0);
            }
            _ui.Post(_ => alerta.SetResult(aceptar), null);
        }

        private static void Gps(string valor)
        {
            switch (valor)
            {
                case "off":
                    Telefono.UbicacionActivada = false;
                    break;
                case "none":
                    Telefono.UbicacionActivada = true;
                    Telefono.Posicion = null;
                    break;
                default:
                    var ll = valor.Split(',').Select(s => double.Parse(s, Inv)).ToArray();
                    Telefono.UbicacionActivada = true;
                    Telefono.Posicion = new Location(ll[0], ll[1]);
                    break;
            }
        }

        /// <summary>Waits until the app has been quiet for a while, raising appearing as pages change.</summary>
        public void Asentar()
        {
            var inicio = DateTime.UtcNow;
            var limite = inicio + TimeSpan.FromSeconds(60);
            do
            {
                Thread.Sleep(100);
                _ui.Ejecutar(Aparecer);
            }
            while (DateTime.UtcNow - (_ui.UltimaActividad > inicio ? _ui.UltimaActividad : inicio) < Calma && DateTime.UtcNow < limite);
        }

        /// <summary>The page the user sees: the top of the navigation stack.</summary>
        private Page Mostrada()
        {
            Page p = _app?.MainPage;
            if (p?.Navigation.ModalStack.Count > 0) p = p.Navigation.ModalStack.Last();
            return p is NavigationPage np ? np.CurrentPage : p;
        }

        /// <summary>
        /// On Android a renderer sets IsPlatformEnabled when a page is attached; with no renderers
        /// this stub sets it by reflection, and only on the main page.
        /// </summary>
        private void Aparecer()
        {
            // The platform is there once the main page is shown: pages may then open alerts.
            if (_app?.MainPage is Page principal && !principal.IsPlatformEnabled)
                typeof(VisualElement).GetProperty("IsPlatformEnabled").SetValue(principal, true);
            var actual = Mostrada();
            // Unlike Android, which raises these as navigation happens, this stub raises
            // Disappearing and Appearing only when Asentar next polls, about every 100 ms.
            if (actual == _mostrada || _app == null) return;
            _mostrada?.SendDisappearing();
            _mostrada = actual;
            _mostrada?.SendAppearing();
        }

        private static IEnumerable<Element> Elementos(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            foreach (var hijo in ((IElementController)e).LogicalChildren.ToList())
                foreach (var x in Elementos(hijo))
                    yield return x;
        }

        /// <summary>Prints the screen as text.</summary>
        public void Pantalla()
        {
            _ui.Ejecutar(() =>
            {
                var pagina = Mostrada();
                if (pagina == null) return;
                Console.WriteLine($"== {pagina.Title ?? pagina.GetType().Name}");
                if (pagina.ToolbarItems.Count > 0)
                    Console.WriteLine("toolbar: " + string.Join(" | ", pagina.ToolbarItems.Select(t => t.Text)));
                int switches = 0, pickers = 0;
                foreach (var e in Elementos(pagina))
                {
                    switch (e)
                    {
                        case Label l when l.FontFamily == null:
                            var texto = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                            if (!string.IsNullOrEmpty(texto)) Console.WriteLine($"label: {texto}");
                            break;
                        case Button b:
                            Console.WriteLine($"button: {b.Text}");
                            break;
                        case Switch s:
                            Console.WriteLine($"switch {++switches}: {(s.IsToggled ? "on" : "off")}");
                            break;
                        case Picker p:
                            var elegido = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "";
                            Console.WriteLine($"picker {++pickers}: {elegido} ({string.Join(", ", p.Items)})");
                            break;
                        case ProgressBar pb:
                            Console.WriteLine($"progress: {Math.Round(pb.Progress * 100)}%");
                            break;
                        case Image i when i.Source != null:
                            Console.WriteLine("image: " + (i.Source is FileImageSource f ? f.File : "embedded"));
                            break;
                        case AdControlView _:
                            Console.WriteLine("ad banner");
                            break;
                        case MapView map:
                            Mapa(map);
                            break;
                    }
                }
            });
        }

        private static void Mapa(MapView map)
        {
            var centro = map.Viewport.Center.ToLatLng();
            var zoom = map.Viewport.Resolution.ToZoomLevel();
            var yo = map.MyLocationLayer.MyLocation;
            Console.WriteLine(string.Format(Inv, "map: centre {0:0.####},{1:0.####} zoom {2}, me {3:0.####},{4:0.####}, {5} pins",
                centro.lat, centro.lng, zoom, yo.Latitude, yo.Longitude, map.Pins.Count));
            int n = 0;
            foreach (var pin in map.Pins.ToList())
            {
                var callout = pin.Callout.IsVisible ? $" | {pin.Callout.Title}: {pin.Callout.Subtitle?.Replace(Environment.NewLine, ", ")}" : "";
                Console.WriteLine(string.Format(Inv, "pin {0}: {1} at {2:0.####},{3:0.####}{4}", ++n, pin.Label, pin.Position.Latitude, pin.Position.Longitude, callout));
            }
        }
    }
}

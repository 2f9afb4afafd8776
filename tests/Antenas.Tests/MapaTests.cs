/*
 * Checks how the map loads antennas from the API: pins for the visible area with carrier and
 * distance, 100 pins in a wide view with a notice on a later load, no pins for a spot outside the
 * chosen country, a reload on the RefrescarMapa message, and a working load after a failed one.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Antenas.Forms.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Antenas.Tests
{
    public class MapaTests
    {
        private const string Santiago = "-33.44,-70.65";

        [Fact]
        public void CargaLasAntenasDeLaZonaVisibleConSuOperadorYDistancia()
        {
            using var telefono = new Telefono(gps: Santiago, api: Api.Url);
            var inicio = telefono.Iniciar();
            Assert.Contains("map: centre -33.44,-70.65 zoom 16, me -33.44,-70.65", inicio);

            var lejos = telefono.Ejecutar("map -33.4446 -70.6535 13");
            Assert.Contains("100 pins", lejos);
            Assert.Matches(new Regex(@"pin 1: 730-\d\d: \S.* at -33\.\d+,-70\.\d+"), lejos);
            Assert.DoesNotContain("toast:", lejos);

            // A slight move keeps the view wide, and this load shows the notice that more antennas
            // exist; pin 1 then prints its details with a distance in m or km.
            var otraVez = telefono.Ejecutar("map -33.45 -70.65 13", "pin 1");
            Assert.Contains("toast: Hay más antenas", otraVez);
            Assert.Matches(new Regex(@"pin 1: 730-\d\d: .* \| .+: .+ \d+, \d+(\.\d)? k?m"), otraVez);
            // Showing the pin also saves the carrier's logo in the phone's cache folder.
            Assert.True(File.Exists(Path.Combine(telefono.Datos, "cache", "logos", "entel.png")));
        }

        [Fact]
        public void OtroLugarCargaSusAntenasYSoloLasDelPaisElegido()
        {
            using var telefono = new Telefono(gps: Santiago, api: Api.Url);
            telefono.Iniciar();

            var buenosAires = telefono.Ejecutar("map -34.6037 -58.3816 13");
            Assert.Contains("map: centre -34.6037,-58.3816 zoom 13", buenosAires);
            Assert.Contains(", 0 pins", buenosAires);
        }

        [Fact]
        public void ElAvisoRefrescarMapaRecargaAunqueElMapaNoSeMueva()
        {
            using var telefono = new Telefono(gps: Santiago, api: Api.Url);
            Assert.Contains("pin 1: 730-02", telefono.Iniciar());
            telefono.Ejecutar("tap Preferencias", "pick 3 730-03: Claro", "back");

            var vm = (MainPageViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext;
            // The message goes straight through MessagingCenter with the page's view model as
            // sender, and the map, which has not moved, is reloaded with the Claro filter.
            MessagingCenter.Send(vm, "RefrescarMapa");
            Assert.Contains("map: centre -33.44,-70.65 zoom 16, me -33.44,-70.65, 0 pins", telefono.Ejecutar("wait 1"));
        }

        [Fact]
        public void SiLaCargaFallaLaSiguienteEnElMismoLugarCarga()
        {
            // Binding to port 0 gets a free port, and stopping frees it, so nothing listens at the
            // app's API address until Api.Iniciar takes that same address.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)escucha.LocalEndpoint).Port}";
            escucha.Stop();

            using var telefono = new Telefono(gps: Santiago, api: url);
            // The API is down until the app's own retries give up.
            Assert.Contains("alert: Error | Elige un país", telefono.Iniciar() + telefono.Ejecutar("wait 10"));
            using var api = Api.Iniciar(url);
            Assert.Matches(new Regex(@"zoom 13, .* [1-9]\d* pins"), telefono.Ejecutar("accept", "back", "map -33.44 -70.65 13"));
        }
    }
}

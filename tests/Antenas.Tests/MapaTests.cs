using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Antenas.Tests
{
    public class MapaTests
    {
        private const string Santiago = "-33.44,-70.65";

        [Fact]
        public void J2_CargaLasAntenasDeLaZonaVisibleConSuOperadorYDistancia()
        {
            using var telefono = new Telefono(gps: Santiago, api: Api.Url);
            var inicio = telefono.Iniciar();
            Assert.Contains("map: centre -33.44,-70.65 zoom 16, me -33.44,-70.65", inicio);

            var lejos = telefono.Ejecutar("map -33.4446 -70.6535 13");
            Assert.Contains("100 pins", lejos);
            Assert.Matches(new Regex(@"pin 1: 730-\d\d: \S.* at -33\.\d+,-70\.\d+"), lejos);
            Assert.DoesNotContain("toast:", lejos);

            var otraVez = telefono.Ejecutar("map -33.45 -70.65 13", "pin 1");
            Assert.Contains("toast: Hay más antenas", otraVez);
            Assert.Matches(new Regex(@"pin 1: 730-\d\d: .* \| .+: .+ \d+, \d+(\.\d)? k?m"), otraVez);
            Assert.True(File.Exists(Path.Combine(telefono.Datos, "cache", "logos", "entel.png")));
        }

        [Fact]
        public void J2_OtroLugarCargaSusAntenasYSoloLasDelPaisElegido()
        {
            using var telefono = new Telefono(gps: Santiago, api: Api.Url);
            telefono.Iniciar();

            var buenosAires = telefono.Ejecutar("map -34.6037 -58.3816 13");
            Assert.Contains("map: centre -34.6037,-58.3816 zoom 13", buenosAires);
            Assert.Contains(", 0 pins", buenosAires);
        }
    }
}

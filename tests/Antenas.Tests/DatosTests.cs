/*
 * Checks where the country and carrier lists come from: with no API the app falls back on lists it
 * ships with, and lists fetched online stay in the cache across a restart with no API, even after
 * a later refresh whose downloads fail.
 */
using Xunit;

namespace Antenas.Tests
{
    public class DatosTests
    {
        [Fact]
        public void SinApiUsaLosPaisesYOperadoresQueTraeLaApp()
        {
            using var telefono = new Telefono();
            var inicio = telefono.Iniciar();
            Assert.Contains("alert: Error | Elige un país en las preferencias. [Aceptar]", inicio);

            // Accepting the alert leaves the preferences screen open, where picker 2 holds the
            // country and picker 3 the carriers.
            var preferencias = telefono.Ejecutar("accept", "pick 2 Chile");
            Assert.Contains("picker 2: Chile (Argentina, Bolivia, Chile, Perú, Uruguay)", preferencias);
            Assert.Contains("picker 3: Todos (Todos, 730-01: Entel, 730-02: Movistar, 730-03: Claro, 730-08: VTR Móvil, 730-09: WOM, 730-10: Entel)", preferencias);
        }

        [Fact]
        public void ElRefrescoEnLineaQuedaEnElCacheTrasReiniciarSinApi()
        {
            string datos;
            using (var conApi = new Telefono(gps: "-33.44,-70.65", api: Api.Url))
            {
                conApi.Iniciar();
                datos = conApi.Datos;
                // The wait gives the start-up refresh time to fetch the lists before they are
                // read.
                Assert.Contains("730-06: Telsur", conApi.Ejecutar("wait 3", "tap Preferencias"));
            }

            using var sinApi = new Telefono(gps: "-33.44,-70.65", datos: datos);
            sinApi.Iniciar();
            Assert.Contains("730-06: Telsur", sinApi.Ejecutar("tap Preferencias"));
            // A refresh whose downloads fail ends once the retries give up, and keeps the lists.
            var refresco = sinApi.Ejecutar("tap Refrescar base de datos", "wait 25");
            Assert.StartsWith("== PreferenciasPage", refresco.Substring(refresco.LastIndexOf("== ")));
            Assert.Contains("730-06: Telsur", refresco);
        }
    }
}

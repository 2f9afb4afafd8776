/*
 * Checks the preferences screen: its pickers for source, country and carrier, their effect on the
 * map, their saving across a restart on the same data, and the database refresh, which closes on
 * success and on failure offers a retry, or a cancel with a warning.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Antenas.Tests
{
    public class PreferenciasTests
    {
        [Fact]
        public void LasPreferenciasFiltranElMapaYSeGuardan()
        {
            string datos;
            using (var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url))
            {
                datos = telefono.Datos;
                telefono.Iniciar();
                telefono.Ejecutar("tap Preferencias", "pick 1 OpenCellId");
                Assert.Contains("picker 3: Todos (Todos, 722-010: Movistar", telefono.Ejecutar("pick 2 Argentina"));
                // Picking Chile again puts picker 1 back on Chile, although OpenCellId was chosen
                // before.
                Assert.Contains("picker 1: Chile (Chile, OpenCellId)", telefono.Ejecutar("pick 2 Chile"));

                telefono.Ejecutar("pick 3 730-03: Claro", "back");
                var mapa = telefono.Ejecutar("map -33.4446 -70.6535 13");
                Assert.Matches(new Regex(@"map: .* [1-9]\d* pins"), mapa);
                // With Claro chosen, no pin of another Chilean carrier code may show.
                Assert.DoesNotMatch(new Regex(@"pin \d+: 730-0[^3]"), mapa);
            }

            // A second phone on the same data folder shows that the choices were kept.
            using var otra = new Telefono(gps: "-33.44,-70.65", api: Api.Url, datos: datos);
            otra.Iniciar();
            var preferencias = otra.Ejecutar("tap Preferencias");
            Assert.Contains("picker 1: Chile", preferencias);
            Assert.Contains("picker 2: Chile", preferencias);
            Assert.Contains("picker 3: 730-03: Claro", preferencias);
            // Another country's list does not hold the saved carrier, so it is no longer saved.
            Assert.Contains("picker 3: Todos (Todos, 722-010", otra.Ejecutar("pick 2 Argentina", "back", "tap Preferencias"));
        }

        [Fact]
        public void RefrescarLaBaseDeDatosLlegaAlCienYSeCierra()
        {
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            telefono.Iniciar();
            var pantalla = telefono.Ejecutar("tap Preferencias", "tap Refrescar base de datos");
            // Cutting at the last Servicios label leaves the header of the last screen printed, so
            // the refresh ended back on the preferences page with nothing left open over it.
            Assert.EndsWith("== PreferenciasPage", pantalla.Substring(0, pantalla.LastIndexOf("\nlabel: Servicios")).TrimEnd());
            Assert.DoesNotContain("alert:", pantalla);
        }

        [Fact]
        public void SiLaInicializacionFallaSeReintentaOSeCancelaConAdvertencia()
        {
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            telefono.Iniciar();
            // The wait lets the start-up refresh write paises.json before it is swapped for a
            // folder.
            telefono.Ejecutar("wait 3");
            // A folder where the cache file goes: the cache can no longer be written.
            var cache = Path.Combine(telefono.Datos, "Antenas", "MonkeyCacheFS", "paises.json");
            File.Delete(cache);
            Directory.CreateDirectory(cache);

            const string error = "alert: Error | No se pudo inicializar la base de datos. [Reintentar] [Cancelar]";
            Assert.Contains(error, telefono.Ejecutar("tap Preferencias", "tap Refrescar base de datos"));
            // Accepting means Reintentar, which fails the same way and asks again.
            Assert.Contains(error, telefono.Ejecutar("accept"));
            Assert.Contains("alert: Advertencia | La aplicación no terminó de inicializar", telefono.Ejecutar("cancel"));
            // Accepting the warning returns to the preferences page.
            Assert.Contains("== PreferenciasPage", telefono.Ejecutar("accept"));
        }
    }
}

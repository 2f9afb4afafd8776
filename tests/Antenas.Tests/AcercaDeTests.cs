/*
 * Checks the About screen and the review prompt: taps on the number, address and e-mail reach the
 * dialer, maps and mail launcher, a dialer the phone cannot open ends in an error alert, and the
 * review sheet opens at start only once the saved check date has passed.
 */
using System;
using Xunit;
using Movil = Xamarin.Essentials.Telefono;

namespace Antenas.Tests
{
    public class AcercaDeTests : IDisposable
    {
        /// <summary>
        /// Fallas is static and shared by every test in the process, so a failure added in a test
        /// is cleared here before the next one runs.
        /// </summary>
        public void Dispose() => Movil.Fallas.Clear();

        [Fact]
        public void LlamaAbreElMapaYEscribeYAvisaSiNoPuede()
        {
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            telefono.Iniciar();
            var acerca = telefono.Ejecutar("tap Acerca de");
            Assert.Contains("image: embedded", acerca);
            Assert.Contains("device: dial +56200000000", telefono.Ejecutar("tap +56 2 20000000"));
            Assert.Contains("device: maps -33.4489,-70.6693 Empresa Ejemplo", telefono.Ejecutar("tap Av. Ejemplo 100 Of. 100"));
            Assert.Contains("device: open mailto:contacto@empresa.example", telefono.Ejecutar("tap contacto@empresa.example"));

            Movil.Fallas.Add("dial");
            Assert.Contains("alert: Error | No se pudo realizar la llamada.", telefono.Ejecutar("tap +56 2 20000000"));
        }

        [Fact]
        public void PideLaResenaSoloCuandoPasoLaFecha()
        {
            string datos;
            using (var primera = new Telefono(gps: "-33.44,-70.65", api: Api.Url))
            {
                datos = primera.Datos;
                Assert.DoesNotContain("device: review", primera.Iniciar());
                // A check date a day back, which the second phone, started on the same data, finds
                // already passed.
                Xamarin.Essentials.Preferences.Set("LastAppRateCheck", DateTime.Now.AddDays(-1));
            }

            using var segunda = new Telefono(gps: "-33.44,-70.65", api: Api.Url, datos: datos);
            Assert.Contains("device: review sheet opened", segunda.Iniciar());
            // Returning from About does not ask for the review again.
            Assert.DoesNotContain("device: review", segunda.Ejecutar("tap Acerca de", "back"));
        }
    }
}

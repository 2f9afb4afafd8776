/*
 * Checks that a phone started with no position or API given still starts AppCenter and opens the
 * Antenas map with its three toolbar items, centred on a fixed point at zoom 16.
 */
using Xunit;

namespace Antenas.Tests
{
    public class InicioTests
    {
        [Fact]
        public void ArrancaEnElMapaConSusTresBotones()
        {
            using var telefono = new Telefono();
            var pantalla = telefono.Iniciar();

            Assert.Contains("appcenter: start Analytics, Crashes", pantalla);
            Assert.Contains("== Antenas", pantalla);
            Assert.Contains("toolbar: Preferencias | Quitar publicidad | Acerca de", pantalla);
            Assert.Contains("map: centre -33.4446,-70.6535 zoom 16", pantalla);
        }
    }
}

/*
 * Tests how the app handles location: denied permission, location services turned off, a missing
 * fix falling back to a saved country, and following or pausing updates across resume and sleep.
 * Each test builds its own Telefono with gps and permiso settings and matches the printed alerts
 * and map lines.
 */
using Xunit;

namespace Antenas.Tests
{
    public class UbicacionTests
    {
        [Fact]
        public void PermisoDenegadoOfreceAjustesYAlVolverConPermisoUbica()
        {
            using var telefono = new Telefono(gps: "-33.44,-70.65", permiso: "denied");
            Assert.Contains("alert: Error | La aplicación no tiene permiso para usar tu ubicación.", telefono.Iniciar());
            // Accepting the permission alert opens the device settings.
            Assert.Contains("device: settings", telefono.Ejecutar("accept"));

            // After permission is granted, sleep and resume lead to the map centring on the GPS
            // position at zoom 16.
            var vuelta = telefono.Ejecutar("permission granted", "sleep", "resume");
            Assert.Contains("map: centre -33.44,-70.65 zoom 16, me -33.44,-70.65", vuelta);
        }

        [Fact]
        public void UbicacionApagadaEnElTelefonoMuestraSuMensaje()
        {
            using var telefono = new Telefono(gps: "off");
            Assert.Contains("alert: Error | Los servicios de ubicación están desactivados en el teléfono.", telefono.Iniciar());
        }

        [Fact]
        public void SinPosicionVaAlCentroDelPaisGuardado()
        {
            using var telefono = new Telefono();
            telefono.Iniciar();
            // With the default gps of "none" no position is found; the country picked and switched
            // on here is what the fallback uses.
            var vuelta = telefono.Ejecutar("accept", "pick 2 Argentina", "switch 1 on", "back");
            Assert.Contains("alert: Error | No se pudo obtener tu ubicación.", vuelta);
            // The map centres on the saved country's coordinates at the same zoom.
            Assert.Contains("map: centre -34.6037,-58.3816 zoom 16", telefono.Ejecutar("accept"));
        }

        [Fact]
        public void AlVolverSigueLaPosicionYAlDormirLaDeja()
        {
            using var telefono = new Telefono(gps: "-33.44,-70.65");
            telefono.Iniciar();

            Assert.Contains("me -33.45,-70.66", telefono.Ejecutar("resume", "gps -33.45,-70.66", "wait 2"));
            // The position set while asleep is sent before resume, and the check expects the
            // earlier position to still be printed.
            Assert.Contains("me -33.45,-70.66", telefono.Ejecutar("sleep", "gps -33.46,-70.67", "wait 2", "resume"));
        }
    }
}

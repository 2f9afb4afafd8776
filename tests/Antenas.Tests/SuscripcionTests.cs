/*
 * Tests the ad-removal subscription flow end to end through Telefono, setting up the in-app store
 * through the static Tienda values before each phone is built. Each test sets the next purchase
 * result, existing purchases or store connectivity, starts the app, runs user commands and checks
 * the printed alerts, screens and ad banner. Tienda is shared static state, so Dispose resets it
 * after every test.
 */
using System;
using Plugin.InAppBilling;
using Xunit;

namespace Antenas.Tests
{
    public class SuscripcionTests : IDisposable
    {
        /// <summary>
        /// xUnit calls Dispose after each test, so these resets keep one test's store setup out of
        /// the next.
        /// </summary>
        public void Dispose()
        {
            Tienda.ProximaCompra = null;
            Tienda.Compras.Clear();
            Tienda.Conecta = true;
            Tienda.Acusadas.Clear();
        }

        [Fact]
        public void SinPagoLaSuscripcionNoSeActivaYLaPublicidadSigue()
        {
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            // The start-up output and the output of "wait 2" are joined, so the banner passes
            // whether it prints at start or after the wait.
            Assert.Contains("ad banner", telefono.Iniciar() + telefono.Ejecutar("wait 2"));

            var suscripcion = telefono.Ejecutar("tap Quitar publicidad");
            Assert.Contains("label: $990", suscripcion);
            // ProximaCompra is left null here, and the test expects the purchase not to complete.
            Assert.Contains("alert: Mensaje | La compra no se completó", telefono.Ejecutar("tap Suscribirme"));
            // "accept" closes the previous alert first; with Compras empty, the restore finds no
            // active subscription.
            Assert.Contains("alert: Error | No tienes una suscripción activa.", telefono.Ejecutar("accept", "tap Restaurar compras"));
            Assert.Contains("device: browser https://empresa.example/terminos", telefono.Ejecutar("accept", "tap Términos de uso"));
            Assert.Contains("device: browser https://empresa.example/privacidad", telefono.Ejecutar("tap Política de privacidad"));
            Assert.Contains("ad banner", telefono.Ejecutar("back"));
        }

        [Fact]
        public void RestaurarUnaCompraExistenteQuitaLaPublicidad()
        {
            // This is added before the phone is created, so the restore finds a purchased
            // devsupport product.
            Tienda.Compras.Add(new InAppBillingPurchase { ProductId = "devsupport", State = PurchaseState.Purchased, PurchaseToken = "t1" });
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            telefono.Iniciar();
            Assert.Contains("alert: Listo | Tus compras fueron restauradas.", telefono.Ejecutar("tap Quitar publicidad", "tap Restaurar compras"));
        }

        [Fact]
        public void CompraPagadaQuitaLaPublicidad()
        {
            Tienda.ProximaCompra = PurchaseState.Purchased;
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            telefono.Iniciar();
            var compra = telefono.Ejecutar("tap Quitar publicidad", "tap Suscribirme");
            Assert.Contains("alert: Listo | ¡Gracias por suscribirte!", compra);
            var mapa = telefono.Ejecutar("accept");
            Assert.Contains("== Antenas", mapa);
            Assert.DoesNotContain("ad banner", mapa);
            // After a paid subscription, exactly one entry is expected in Tienda.Acusadas.
            Assert.Single(Tienda.Acusadas);
        }

        [Fact]
        public void CompraPendienteAvisaYSinTiendaLoDice()
        {
            Tienda.ProximaCompra = PurchaseState.PaymentPending;
            using var telefono = new Telefono(gps: "-33.44,-70.65", api: Api.Url);
            telefono.Iniciar();
            Assert.Contains("alert: Mensaje | Tu compra está pendiente.", telefono.Ejecutar("tap Quitar publicidad", "tap Suscribirme"));

            // The store is switched off mid-test, after the pending alert, so the next purchase
            // attempt reports it unavailable.
            Tienda.Conecta = false;
            Assert.Contains("alert: Error | La tienda no está disponible.", telefono.Ejecutar("accept", "tap Suscribirme"));
        }
    }
}

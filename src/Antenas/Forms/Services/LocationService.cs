/*
 * Gives the app the phone's position through Xamarin.Essentials' Geolocation. ObtenerUbicacion
 * returns the cached _ultima and asks the GPS only while that cache is empty. Iniciar starts one
 * background loop that polls about every second, refreshes the same cache and sends each changed
 * position; Detener cancels that loop. CheckPrerequisites reports a disabled or absent location
 * feature as NativeLocationServicesException, while a missing permission still counts as ready.
 */
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Antenas.Forms.Services
{
    /// <summary>
    /// Position from Xamarin.Essentials' Geolocation; while started, each new position is sent as
    /// the "SetLocation" message.
    /// </summary>
    public class LocationService : ILocationService
    {
        private static readonly TimeSpan IntervaloSeguimiento = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Shared by ObtenerUbicacion and the polling loop, so once Iniciar runs the cached value
        /// follows the phone.
        /// </summary>
        private Location _ultima;
        private CancellationTokenSource _seguimiento;

        public async Task<Location> ObtenerUbicacion()
        {
            // A null answer leaves the cache empty, so the next call asks again.
            if (_ultima == null)
                _ultima = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
            return _ultima;
        }

        public Task Iniciar()
        {
            if (_seguimiento != null) return Task.CompletedTask;
            // The loop holds its own source in cts, so after Detener clears the field this loop
            // still sees its cancel, and a new Iniciar starts a separate loop.
            var cts = _seguimiento = new CancellationTokenSource();
            _ = Task.Run(async () =>
            {
                while (!cts.IsCancellationRequested)
                {
                    try
                    {
                        var loc = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium), cts.Token);
                        // Sends only on change: two reads of 40.4168,-3.7038 in a row send one
                        // message.
                        if (loc != null && !cts.IsCancellationRequested && (_ultima == null || loc.Latitude != _ultima.Latitude || loc.Longitude != _ultima.Longitude))
                        {
                            _ultima = loc;
                            MessagingCenter.Send<ILocationService, Location>(this, "SetLocation", loc);
                        }
                    }
                    catch (Exception)
                    {
                        // Sin permiso o ubicación apagada: se vuelve a intentar en el siguiente ciclo.
                    }
                    // ContinueWith absorbs the cancelled delay's exception, so a cancel ends the
                    // loop through the while test.
                    await Task.Delay(IntervaloSeguimiento, cts.Token).ContinueWith(_ => { });
                }
            });
            return Task.CompletedTask;
        }

        public Task Detener()
        {
            _seguimiento?.Cancel();
            _seguimiento = null;
            return Task.CompletedTask;
        }

        public async Task<bool> CheckPrerequisites()
        {
            try
            {
                // Only probes the feature: the position is ignored, and what counts is which
                // exception comes.
                await Geolocation.GetLastKnownLocationAsync();
                return true;
            }
            catch (FeatureNotEnabledException)
            {
                throw new NativeLocationServicesException("Los servicios de ubicación están desactivados en el teléfono.");
            }
            catch (FeatureNotSupportedException)
            {
                throw new NativeLocationServicesException("El teléfono no tiene servicios de ubicación.");
            }
            catch (PermissionException)
            {
                // El permiso se pide después, en CheckLocation.
                return true;
            }
        }
    }
}

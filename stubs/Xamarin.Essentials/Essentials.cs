// Stand-in for Xamarin.Essentials 1.8.1 (the phone's side): only the members the app calls, with
// the real package's signatures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public enum DistanceUnits { Kilometers = 0, Miles = 1 }

    public enum GeolocationAccuracy { Default = 0, Lowest = 1, Low = 2, Medium = 3, High = 4, Best = 5 }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
        public FeatureNotEnabledException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
        public FeatureNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>Great-circle (haversine) distance.</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double Rad(double g) => g * Math.PI / 180;
            var dLat = Rad(latitudeEnd - latitudeStart);
            var dLng = Rad(longitudeEnd - longitudeStart);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(Rad(latitudeStart)) * Math.Cos(Rad(latitudeEnd)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            var km = 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Kilometers ? km : km * 0.62137119;
        }

        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    public class Placemark
    {
        public string CountryCode { get; set; }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy) => Timeout = timeout;

        public TimeSpan Timeout { get; set; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Returns the set position through the same checks as a fresh fix, where the real library
        /// reads a cached last location.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();

        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest());

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, default);

        /// <summary>
        /// The request's accuracy and timeout and the token are ignored: the set position comes
        /// back at once, null while the phone has no fix, instead of after a wait of up to the
        /// timeout.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            Comprobar();
            return Task.FromResult(Telefono.Posicion);
        }

        private static void Comprobar()
        {
            if (!Telefono.UbicacionActivada)
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            if (Telefono.Permiso != PermissionStatus.Granted)
                throw new PermissionException($"LocationWhenInUse permission was not granted: {Telefono.Permiso}");
        }
    }

    public static class Geocoding
    {
        /// <summary>The phone's geocoder finds no placemark.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            Task.FromResult(Enumerable.Empty<Placemark>());
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Telefono.Permiso);

            /// <summary>The user answers as the host says.</summary>
            public override Task<PermissionStatus> RequestAsync()
            {
                Telefono.Permiso = Telefono.Respuesta;
                return Task.FromResult(Telefono.Permiso);
            }
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }
    }

    public static class AppInfo
    {
        /// <summary>
        /// A fixed name, where the real library reads the installed app's own.
        /// </summary>
        public static string PackageName => "com.empresa.antenas";

        /// <summary>
        /// Opening the settings is only printed, or refused when Fallas holds "settings".
        /// </summary>
        public static void ShowSettingsUI() => Telefono.Abrir("settings", string.Empty);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _plataforma;

        private DevicePlatform(string plataforma) => _plataforma = plataforma;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public bool Equals(DevicePlatform other) => _plataforma == other._plataforma;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _plataforma?.GetHashCode() ?? 0;
        public override string ToString() => _plataforma ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android here, where the real library reports the platform the app runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Carpeta("cache");

        public static string AppDataDirectory => Carpeta("files");

        /// <summary>
        /// Folders lie under the host-set data folder and are created on each read, instead of
        /// being the app's own platform folders.
        /// </summary>
        private static string Carpeta(string nombre) => Directory.CreateDirectory(Path.Combine(Telefono.Carpeta, nombre)).FullName;
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Telefono.Abrir("dial", number);
    }

    public static class Launcher
    {
        /// <summary>
        /// Always true, where the real library asks the platform whether any app handles the URI.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(true);

        public static Task OpenAsync(string uri)
        {
            Telefono.Abrir("open", uri);
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Telefono.Abrir("maps", string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}", location.Latitude, location.Longitude, options?.Name));
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        /// <summary>
        /// The launch mode is ignored; the URI is only printed, or refused when Fallas holds
        /// "browser".
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Telefono.Abrir("browser", uri);
            return Task.CompletedTask;
        }
    }

    public static class MainThread
    {
        /// <summary>
        /// With no main context set, every thread counts as the main one, where the real library
        /// checks the platform's UI thread.
        /// </summary>
        public static bool IsMainThread => Telefono.HiloPrincipal == null || SynchronizationContext.Current == Telefono.HiloPrincipal;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Telefono.HiloPrincipal.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() => { action(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) =>
            InvokeOnMainThreadAsync(() => Task.FromResult(func()));

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread)
                return funcTask();
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try { tcs.SetResult(await funcTask()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync() =>
            Task.FromResult(Telefono.HiloPrincipal ?? SynchronizationContext.Current);
    }

    /// <summary>Kept in the phone's data folder, each value with its type as Android keeps it.</summary>
    public static class Preferences
    {
        private static readonly object Candado = new object();

        private static string Archivo => Path.Combine(Telefono.Carpeta, "preferences.json");

        private static Dictionary<string, string[]> Leer() =>
            File.Exists(Archivo) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(Archivo)) : new Dictionary<string, string[]>();

        private static void Cambiar(Action<Dictionary<string, string[]>> cambio)
        {
            lock (Candado)
            {
                var valores = Leer();
                cambio(valores);
                Directory.CreateDirectory(Telefono.Carpeta);
                File.WriteAllText(Archivo, JsonSerializer.Serialize(valores));
            }
        }

        private static void Poner(string key, string tipo, string valor) => Cambiar(v => v[key] = new[] { tipo, valor });

        /// <summary>A value kept under another type reads as the default, as a mismatched read fails on the phone.</summary>
        private static T Sacar<T>(string key, string tipo, T defaultValue, Func<string, T> convertir)
        {
            lock (Candado)
                return Leer().TryGetValue(key, out var v) && v[0] == tipo ? convertir(v[1]) : defaultValue;
        }

        public static bool ContainsKey(string key)
        {
            lock (Candado) return Leer().ContainsKey(key);
        }

        public static void Remove(string key) => Cambiar(v => v.Remove(key));

        public static void Clear() => Cambiar(v => v.Clear());

        /// <summary>Clears the shared preferences of that name; the app's own ones are not among them.</summary>
        public static void Clear(string sharedName) { }

        public static string Get(string key, string defaultValue) => Sacar(key, "string", defaultValue, s => s);
        public static bool Get(string key, bool defaultValue) => Sacar(key, "bool", defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Sacar(key, "int", defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static double Get(string key, double defaultValue) => Sacar(key, "double", defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));
        public static float Get(string key, float defaultValue) => Sacar(key, "float", defaultValue, s => float.Parse(s, CultureInfo.InvariantCulture));
        public static long Get(string key, long defaultValue) => Sacar(key, "long", defaultValue, s => long.Parse(s, CultureInfo.InvariantCulture));
        public static DateTime Get(string key, DateTime defaultValue) => Sacar(key, "long", defaultValue, s => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value)
        {
            if (value == null) Remove(key);
            else Poner(key, "string", value);
        }

        public static void Set(string key, bool value) => Poner(key, "bool", value.ToString());
        public static void Set(string key, int value) => Poner(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, double value) => Poner(key, "double", value.ToString("R", CultureInfo.InvariantCulture));
        public static void Set(string key, float value) => Poner(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void Set(string key, long value) => Poner(key, "long", value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => Set(key, value.ToBinary());
    }
}

// Stand-in for the phone behind Xamarin.Essentials: what the host sets (data folder, position,
// permission, UI thread) and where the phone shows what it opens.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Essentials
{
    internal static class Telefono
    {
        private static readonly AsyncLocal<string> _carpeta = new AsyncLocal<string>();

        /// <summary>
        /// The phone's data folder. It flows with the work the phone starts, so work still running
        /// after another phone starts in the same process (the tests) keeps writing to its own.
        /// </summary>
        internal static string Carpeta { get => _carpeta.Value ?? "."; set => _carpeta.Value = value; }

        /// <summary>The position the phone gives; null while it has no fix.</summary>
        internal static Location Posicion;

        /// <summary>Location switched on in the phone's settings.</summary>
        internal static bool UbicacionActivada = true;

        /// <summary>What the user answers when asked for the location permission.</summary>
        internal static PermissionStatus Respuesta = PermissionStatus.Granted;

        /// <summary>The permission as the phone holds it now.</summary>
        internal static PermissionStatus Permiso = PermissionStatus.Denied;

        /// <summary>Things the phone cannot open ("dial", "open", "maps", "browser").</summary>
        internal static readonly HashSet<string> Fallas = new HashSet<string>();

        internal static SynchronizationContext HiloPrincipal;

        internal static void Abrir(string que, string texto)
        {
            if (Fallas.Contains(que))
                throw new FeatureNotSupportedException($"El teléfono no puede: {que}");
            Console.WriteLine($"device: {que} {texto}".TrimEnd());
        }
    }
}

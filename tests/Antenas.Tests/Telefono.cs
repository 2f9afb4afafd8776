/*
 * Runs the app host in the test process and captures everything it writes to the console, so tests
 * can assert on the text each step produced. The static constructor sends standard output and
 * error into one shared StringWriter. Each Iniciar or Ejecutar call first records the buffer
 * length, then returns only what was appended after it. The buffer and the console are
 * process-wide, so the assembly turns off parallel tests.
 */
using System;
using System.IO;
using AndroidHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Antenas.Tests
{
    /// <summary>The app on the phone stand-in, in-process, with what it prints.</summary>
    public sealed class Telefono : IDisposable
    {
        private static readonly StringWriter Salida = new StringWriter();
        private int _marca;

        static Telefono()
        {
            // Error goes to the same synchronized writer, so alerts and errors land in one stream
            // in print order.
            Console.SetOut(TextWriter.Synchronized(Salida));
            Console.SetError(Console.Out);
        }

        public Telefono(string gps = "none", string permiso = "granted", string api = null, string datos = null)
        {
            // Unless a path is given, each phone gets a new temp directory, so saved data such as
            // a chosen country does not carry between tests.
            Datos = datos ?? Path.Combine(Path.GetTempPath(), "antenas-" + Guid.NewGuid().ToString("N"));
            Host = new Anfitrion(new Opciones { Datos = Datos, Gps = gps, Permiso = permiso, Api = api ?? "http://127.0.0.1:9" });
        }

        public Anfitrion Host { get; }
        public string Datos { get; }

        public string Iniciar()
        {
            Marcar();
            Host.Iniciar();
            // The current screen is printed after start and after every command, so it appears in
            // the returned text.
            Host.Pantalla();
            return Leer();
        }

        /// <summary>Runs the commands as the user types them; returns what was printed meanwhile.</summary>
        public string Ejecutar(params string[] comandos)
        {
            Marcar();
            foreach (var c in comandos)
            {
                Host.Ejecutar(c);
                Host.Pantalla();
            }
            return Leer();
        }

        private void Marcar()
        {
            // Example: if 120 characters are already buffered, the mark is 120 and Leer returns
            // only text from index 120 on.
            lock (Salida) _marca = Salida.GetStringBuilder().Length;
        }

        private string Leer()
        {
            lock (Salida) return Salida.GetStringBuilder().ToString(_marca, Salida.GetStringBuilder().Length - _marca);
        }

        public void Dispose() => Host.Dispose();
    }
}

// Stand-in for MonkeyCache.FileStore: each value is kept as a JSON file with its expiry in the
// phone's data folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;

namespace MonkeyCache
{
    public interface IBarrel
    {
        T Get<T>(string key);
        void Add<T>(string key, T data, TimeSpan expireIn);
        bool IsExpired(string key);
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        private static readonly AsyncLocal<string> _carpeta = new AsyncLocal<string>();

        /// <summary>The phone's data folder; set by the host, and kept by the work each phone starts.</summary>
        internal static string Carpeta
        {
            get => _carpeta.Value ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            set => _carpeta.Value = value;
        }

        /// <summary>
        /// The cached models have read-only properties and no public constructor, so their fields
        /// are what is stored; they come back whole.
        /// </summary>
        private static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { PorCampos } }
        };

        public static string ApplicationId { get; set; } = string.Empty;

        public static IBarrel Current { get; } = new Barrel();

        private static string Archivo(string key) => Path.Combine(Carpeta, ApplicationId, "MonkeyCacheFS", key + ".json");

        public T Get<T>(string key)
        {
            var archivo = Archivo(key);
            if (!File.Exists(archivo)) return default;
            using var doc = JsonDocument.Parse(File.ReadAllText(archivo));
            return doc.RootElement.GetProperty("Datos").Deserialize<T>(Opciones);
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            // A null or blank key is not rejected here, whereas MonkeyCache throws
            // ArgumentException for it.
            var archivo = Archivo(key);
            Directory.CreateDirectory(Path.GetDirectoryName(archivo));
            var entrada = new Entrada<T> { Expira = DateTime.UtcNow + expireIn, Datos = data };
            File.WriteAllText(archivo, JsonSerializer.Serialize(entrada, Opciones));
        }

        public bool IsExpired(string key)
        {
            var archivo = Archivo(key);
            if (!File.Exists(archivo)) return true;
            using var doc = JsonDocument.Parse(File.ReadAllText(archivo));
            return doc.RootElement.GetProperty("Expira").GetDateTime() < DateTime.UtcNow;
        }

        public class Entrada<T>
        {
            public DateTime Expira { get; set; }
            public T Datos { get; set; }
        }

        private static void PorCampos(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object || Nullable.GetUnderlyingType(info.Type) != null || info.Properties.All(p => p.Set != null) && info.Type.GetConstructor(Type.EmptyTypes) != null)
                return;
            info.Properties.Clear();
            info.CreateObject = () => Activator.CreateInstance(info.Type, true);
            foreach (var campo in info.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var nombre = campo.Name.StartsWith("<") ? campo.Name.Substring(1, campo.Name.IndexOf('>') - 1) : campo.Name;
                var propiedad = info.CreateJsonPropertyInfo(campo.FieldType, nombre);
                propiedad.Get = campo.GetValue;
                propiedad.Set = campo.SetValue;
                info.Properties.Add(propiedad);
            }
        }
    }
}

/*
 * Holds one antenna record from the API and builds it from a JSON object. DeserializeAntena walks
 * the object's properties once and keeps each recognized value in an Optional local. It then
 * passes them to the internal constructor, the only place the get-only properties are set. A
 * numeric or origen property that is missing or JSON null ends up null, and unknown properties are
 * ignored.
 */
using System.Text.Json;
using Azure.Core;

namespace Antenas.Forms.ApiClient.Models
{
    /// <summary> Represents an Antena. </summary>
    public class Antena
    {
        /// <summary> Initializes a new instance of Antena for deserialization. </summary>
        internal Antena()
        {
        }

        /// <summary> Initializes a new instance of Antena. </summary>
        /// <param name="id"></param>
        /// <param name="origen"></param>
        /// <param name="latitud"></param>
        /// <param name="longitud"></param>
        /// <param name="titulo"></param>
        /// <param name="descripcion"></param>
        /// <param name="mccMncId"></param>
        /// <param name="area"></param>
        /// <param name="cell"></param>
        internal Antena(int? id, Origen? origen, double? latitud, double? longitud, string titulo, string descripcion, int? mccMncId, int? area, long? cell)
        {
            // Every argument is stored as given, and null is allowed for each.
            Id = id;
            Origen = origen;
            Latitud = latitud;
            Longitud = longitud;
            Titulo = titulo;
            Descripcion = descripcion;
            MccMncId = mccMncId;
            Area = area;
            Cell = cell;
        }

        /// <summary> Gets the Id. </summary>
        public int? Id { get; }
        /// <summary> Gets the Origen. </summary>
        public Origen? Origen { get; }
        /// <summary> Gets the Latitud. </summary>
        public double? Latitud { get; }
        /// <summary> Gets the Longitud. </summary>
        public double? Longitud { get; }
        /// <summary> Gets the Titulo. </summary>
        public string Titulo { get; }
        /// <summary> Gets the Descripcion. </summary>
        public string Descripcion { get; }
        /// <summary> Gets the MccMncId. </summary>
        public int? MccMncId { get; }
        /// <summary> Gets the Area. </summary>
        public int? Area { get; }
        /// <summary> Gets the Cell. </summary>
        public long? Cell { get; }
        /// <summary>
        /// NameEquals matches names exactly and case-sensitively, so "Id" is ignored like any
        /// unknown property. When a name repeats, the later one overwrites the earlier, except that
        /// a null for id, origen, latitud, longitud or mccMncId is skipped. So {"id":5,"id":null}
        /// gives Id 5, while {"area":5,"area":null} gives Area null.
        /// </summary>
        internal static Antena DeserializeAntena(JsonElement element)
        {
            // An Optional records whether a property was seen; one never set turns into null
            // through Optional.ToNullable at the end.
            Optional<int> id = default;
            Optional<Origen> origen = default;
            Optional<double> latitud = default;
            Optional<double> longitud = default;
            Optional<string> titulo = default;
            Optional<string> descripcion = default;
            Optional<int> mccMncId = default;
            // Area and cell wrap nullable types, so an explicit JSON null is stored as a defined
            // null value instead of being skipped.
            Optional<int?> area = default;
            Optional<long?> cell = default;
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetInt32 throws if the value isn't a number or doesn't fit Int32; for
                    // example, 3000000000 raises FormatException.
                    id = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("origen"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Origen must arrive as a JSON integer; a string value makes GetInt32 throw.
                    origen = new Origen(property.Value.GetInt32());
                    continue;
                }
                if (property.NameEquals("latitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetDouble also accepts integral JSON numbers, reading 40 as 40.0.
                    latitud = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("longitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    longitud = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("titulo"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        // For strings, JSON null is stored explicitly, giving a null Titulo.
                        titulo = null;
                        continue;
                    }
                    titulo = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("descripcion"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        descripcion = null;
                        continue;
                    }
                    descripcion = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("mccMncId"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    mccMncId = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("area"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        area = null;
                        continue;
                    }
                    area = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("cell"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        cell = null;
                        continue;
                    }
                    // Cell is read as Int64, so values beyond Int32's range, such as 3000000000,
                    // are accepted here though they would throw for area.
                    cell = property.Value.GetInt64();
                    continue;
                }
            }
            // Value types go through Optional.ToNullable, while titulo and descripcion, being
            // references, are passed through Value directly.
            return new Antena(Optional.ToNullable(id), Optional.ToNullable(origen), Optional.ToNullable(latitud), Optional.ToNullable(longitud), titulo.Value, descripcion.Value, Optional.ToNullable(mccMncId), Optional.ToNullable(area), Optional.ToNullable(cell));
        }
    }
}

/*
 * Builds a Pais from a JSON object by matching the four known property names exactly and ignoring
 * the rest, then passes the values to the internal constructor. Coordinates are read as
 * single-precision floats.
 */
using Antenas.Model.Models;
using Azure;
using Azure.Core;
using System.Text.Json;

namespace Antenas.Forms.ApiClient.Models
{
    public partial class Pais
    {
        internal static Pais DeserializePais(JsonElement element)
        {
            Optional<string> countryCode = default;
            Optional<string> countryName = default;
            // Declared as Optional<float?>, so both a missing property and an explicit null end up
            // as a null coordinate after ToNullable.
            Optional<float?> latitude = default;
            Optional<float?> longitude = default;
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("countryCode"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        countryCode = null;
                        continue;
                    }
                    countryCode = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("countryName"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        countryName = null;
                        continue;
                    }
                    countryName = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("latitude"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        latitude = null;
                        continue;
                    }
                    // GetSingle throws if the value is not a number. A coordinate with more than
                    // about seven significant digits loses precision when stored as a float.
                    latitude = property.Value.GetSingle();
                    continue;
                }
                if (property.NameEquals("longitude"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        longitude = null;
                        continue;
                    }
                    longitude = property.Value.GetSingle();
                    continue;
                }
            }
            // Unset strings pass through .Value as null, while the coordinates go through
            // ToNullable.
            return new Pais(countryCode.Value, countryName.Value, Optional.ToNullable(latitude), Optional.ToNullable(longitude));
        }
    }
}

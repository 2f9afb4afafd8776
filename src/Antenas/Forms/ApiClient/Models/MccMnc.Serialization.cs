/*
 * Builds an MccMnc from a JSON object by walking its properties once and matching each name
 * against a fixed set, then hands the collected values to the internal constructor; any other
 * names are ignored. Each field is held in an Optional, so a missing property and an explicit JSON
 * null both end up as null on the model. The same partial class also provides a display label
 * built from the deserialized codes.
 */
using Antenas.Model.Models;
using Azure;
using Azure.Core;
using System;
using System.Text.Json;

namespace Antenas.Forms.ApiClient.Models
{
    public partial class MccMnc
    {
        /// <summary>
        /// Expects element to be a JSON object, since EnumerateObject throws otherwise. If a name
        /// appears twice, the later value overwrites the earlier one because each branch just
        /// reassigns.
        /// </summary>
        internal static MccMnc DeserializeMccMnc(JsonElement element)
        {
            Optional<int> id = default;
            Optional<TipoMccMnc> type = default;
            Optional<string> countryName = default;
            Optional<string> countryCode = default;
            Optional<string> mcc = default;
            Optional<string> mnc = default;
            Optional<string> brand = default;
            Optional<string> @operator = default;
            Optional<string> status = default;
            Optional<string> bands = default;
            Optional<string> notes = default;
            Optional<string> logo = default;
            foreach (var property in element.EnumerateObject())
            {
                // NameEquals compares the exact, case-sensitive name, so a property called "Id" or
                // "ID" falls through and is ignored.
                if (property.NameEquals("id"))
                {
                    // A null id is skipped and id stays undefined; Optional.ToNullable later turns
                    // that into a null Id, the same result as a missing property.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetInt32 throws if the value is not a number that fits in an int, such as
                    // 1.5 or a quoted "7".
                    id = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("type"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Any integer is wrapped without a range check, so 5 yields a TipoMccMnc equal
                    // to none of Zero, One or Two.
                    type = new TipoMccMnc(property.Value.GetInt32());
                    continue;
                }
                if (property.NameEquals("countryName"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        // An explicit null marks the Optional as set with a null value; .Value
                        // gives null either way.
                        countryName = null;
                        continue;
                    }
                    // GetString throws for numbers, booleans, objects or arrays, so "countryName":
                    // 56 fails the whole deserialization.
                    countryName = property.Value.GetString();
                    continue;
                }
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
                if (property.NameEquals("mcc"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        mcc = null;
                        continue;
                    }
                    mcc = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("mnc"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        mnc = null;
                        continue;
                    }
                    mnc = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("brand"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        brand = null;
                        continue;
                    }
                    brand = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("operator"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        @operator = null;
                        continue;
                    }
                    @operator = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("status"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        status = null;
                        continue;
                    }
                    status = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("bands"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        bands = null;
                        continue;
                    }
                    bands = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("notes"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        notes = null;
                        continue;
                    }
                    notes = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("logo"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        logo = null;
                        continue;
                    }
                    logo = property.Value.GetString();
                    continue;
                }
            }
            // Argument order must match MccMnc's internal constructor. id and type become nullable
            // through ToNullable, and the strings pass .Value, which is null when unset.
            return new MccMnc(Optional.ToNullable(id), Optional.ToNullable(type), countryName.Value, countryCode.Value, mcc.Value, mnc.Value, brand.Value, @operator.Value, status.Value, bands.Value, notes.Value, logo.Value);
        }

        public string Descripcion => !string.IsNullOrEmpty(Mcc) 
            ? Mcc + "-" + Mnc + ": " + (Brand ?? Operator ?? string.Empty).Trim() 
            : Resources.AppResources.Todos;
    }
}

/*
 * Immutable mobile network code entry whose values are set only through the internal constructor,
 * which DeserializeMccMnc calls, and then read through get-only properties.
 */
using Antenas.Model.Models;
using System;
using System.Text.Json;

namespace Antenas.Forms.ApiClient.Models
{
    public partial class MccMnc
    {
        /// <summary> Initializes a new instance of <see cref="MccMnc"/> for deserialization. </summary>
        internal MccMnc()
        {
        }

        /// <summary> Initializes a new instance of <see cref="MccMnc"/>. </summary>
        internal MccMnc(int? id, TipoMccMnc? type, string countryName, string countryCode, string mcc, string mnc, string brand, string @operator, string status, string bands, string notes, string logo)
        {
            Id = id;
            Type = type;
            CountryName = countryName;
            CountryCode = countryCode;
            Mcc = mcc;
            Mnc = mnc;
            Brand = brand;
            Operator = @operator;
            Status = status;
            Bands = bands;
            Notes = notes;
            Logo = logo;
        }

        /// <summary>
        /// Null when the JSON had no id or an explicit null id.
        /// </summary>
        public int? Id { get; }
        /// <summary>
        /// Null when absent or null in the JSON; it may also hold integers outside Zero, One and
        /// Two.
        /// </summary>
        public TipoMccMnc? Type { get; }
        public string CountryName { get; }
        public string CountryCode { get; }
        public string Mcc { get; }
        public string Mnc { get; }
        public string Brand { get; }
        public string Operator { get; }
        public string Status { get; }
        public string Bands { get; }
        public string Notes { get; }
        public string Logo { get; }
    }
}

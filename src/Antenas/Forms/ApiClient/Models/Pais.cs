using Antenas.Model.Models;
using System.Text.Json;

namespace Antenas.Forms.ApiClient.Models
{
    public partial class Pais
    {
        /// <summary> Initializes a new instance of <see cref="Pais"/> for deserialization. </summary>
        internal Pais()
        {
        }

        /// <summary> Initializes a new instance of <see cref="Pais"/>. </summary>
        internal Pais(string countryCode, string countryName, float? latitude, float? longitude)
        {
            // Stored unchanged. Country code and name may be null when the service leaves them
            // out.
            CountryCode = countryCode;
            CountryName = countryName;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string CountryCode { get; }
        public string CountryName { get; }
        /// <summary>
        /// Single-precision coordinates, which are null when the service sent no value.
        /// </summary>
        public float? Latitude { get; }
        public float? Longitude { get; }
    }
}

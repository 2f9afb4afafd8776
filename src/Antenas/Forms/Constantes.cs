using System;

namespace Antenas.Forms
{
    public static class Constantes
    {
        /// <summary>
        /// This is the shared cache lifetime: 7 days is 604,800 seconds.
        /// </summary>
        public static readonly TimeSpan DURACION_CACHE = TimeSpan.FromDays(7);

        /// <summary>
        /// Address of the API, and the one the operator logos are downloaded from.
        /// </summary>
        public static Uri ApiUrl { get; set; } = new Uri("https://antenas-api.example");
        public static string LogosUrl { get; set; } = "https://api.example/Images/Logos/";
    }

       
}

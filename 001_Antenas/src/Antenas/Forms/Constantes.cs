using System;

namespace Antenas.Forms
{
    public static class Constantes
    {
        /// <summary>
        /// This is the shared cache lifetime: 7 days is 604,800 seconds.
        /// </summary>
        public static readonly TimeSpan DURACION_CACHE = TimeSpan.FromDays(7);
    }

       
}

/*
 * Contract for loading and looking up network codes and countries. Initialization and logo
 * downloads report progress through a float callback and can ignore the cache.
 */
using Antenas.Forms.ApiClient.Models;
using Antenas.Forms.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface IDataService
    {
        Task InicializarOffline();
        Task Inicializar(Action<float> progreso, bool ignorarCache);
        MccMnc GetMccMnc(int id);
        IEnumerable<MccMnc> GetMccMnc(string countryCode);
        /// <summary>
        /// Looks up an entry by its code pair rather than by id or country.
        /// </summary>
        MccMnc GetMccMnc(string mcc, string mnc);
        IReadOnlyList<Pais> GetPaises();
        Pais GetPais(string countryCode);
        // Actualiza imagenes descargabas desde la web.
        Task DescargarLogos(Action<float> progreso, bool ignorarCache);
        Task Refrescar(bool ignorarCache = false);
    }
}

using System.Collections.Generic;
using Azure;
using System.Threading;
using Antenas.Forms.ApiClient.Models;
using System.Threading.Tasks;
using Antenas.Forms.ApiClient;

namespace Antenas.Forms.Interfaces
{
    /// <summary> The Antenas sub-client. </summary>
    public partial interface IAntenasApiRestClient
    {
        /// <summary>
        /// The four coordinates form an area with corners at lng1/lat1 and lng2/lat2. Every filter
        /// is optional, and a null filter is passed as null.
        /// </summary>
        Task<Response<IReadOnlyList<Antena>>> AntenasCercanasAsync(double? lng1 = null, double? lat1 = null, double? lng2 = null, double? lat2 = null, string countryCode = null, int? mccMncId = null, Origen? origen = null, string mcc = null, string mnc = null, CancellationToken cancellationToken = default);
        /// <summary> List countries. </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="RequestFailedException"> Service returned a non-success status code. </exception>
        /// <returns> The response returned from the service. </returns>
        Task<Response<IReadOnlyList<Pais>>> PaisesAsync(CancellationToken cancellationToken = default);
        /// <summary> List MCCMNC. </summary>
        /// <param name="countryCode"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="RequestFailedException"> Service returned a non-success status code. </exception>
        /// <returns> The response returned from the service. </returns>
        Task<Response<IReadOnlyList<MccMnc>>> MccmncAsync(string countryCode = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Looks up a Pais for a given point. The coordinates are double here, while Pais stores
        /// float.
        /// </summary>
        Task<Response<Pais>> GeocodeAsync(double? latitude = null, double? longitude = null, CancellationToken cancellationToken = default);
    }
}

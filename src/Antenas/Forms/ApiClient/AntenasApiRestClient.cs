/*
 * Wraps a REST API of antenna, country and MCC/MNC lookups in paired async and blocking methods,
 * each pair backed by one internal Create…Request builder. Each builder starts a GET message from
 * the shared pipeline and resets a URI builder to the stored endpoint. It then appends a fixed
 * path, adds a query parameter only for each argument that isn't null, and asks for JSON. The
 * public methods send the message and accept only status 200. They turn the body into model
 * objects through the models' static Deserialize methods, and any other status is thrown as an
 * exception built by the diagnostics object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Antenas.Forms.ApiClient.Models;
using Azure;
using Azure.Core;
using Azure.Core.Pipeline;
using Antenas.Forms.Interfaces;

namespace Antenas.Forms.ApiClient
{
    // Data plane generated sub-client.
    /// <summary> The AntenasApi service client. </summary>
    internal class AntenasApiRestClient : IAntenasApiRestClient
    {
        /// <summary>
        /// Base URI that every request builder resets to before appending its path; the constructor
        /// never leaves it null because it substitutes a default.
        /// </summary>
        private Uri endpoint;
        /// <summary>
        /// Builds the exception thrown for any response whose status isn't 200.
        /// </summary>
        private ClientDiagnostics _clientDiagnostics;
        /// <summary>
        /// Creates and sends every message; its policies run on each Send and SendAsync call made
        /// by the public methods.
        /// </summary>
        private HttpPipeline _pipeline;

        /// <summary> Initializes a new instance of AntenasApiRestClient. </summary>
        /// <param name="clientDiagnostics"> The handler for diagnostic messaging in the client. </param>
        /// <param name="pipeline"> The HTTP pipeline for sending and receiving REST requests and responses. </param>
        /// <param name="endpoint"> Valid url. </param>
        public AntenasApiRestClient(ClientDiagnostics clientDiagnostics, HttpPipeline pipeline, Uri endpoint = null)
        {
            // A null or omitted endpoint falls back to the built-in default, so the request
            // builders can call Reset without checking for null.
            endpoint ??= new Uri("https://antenas-api.example");

            this.endpoint = endpoint;
            _clientDiagnostics = clientDiagnostics;
            _pipeline = pipeline;
        }

        /// <summary>
        /// Builds the nearby-antennas GET. The two lng/lat pairs are independent optional
        /// parameters, and nothing here checks that a pair is complete. For example, lng1 = -3.7
        /// and lat1 = 40.4 with every other argument null give a query holding only lng1 and lat1.
        /// Parameters appear in the order of the if blocks below.
        /// </summary>
        internal HttpMessage CreateAntenasCercanasRequest(double? lng1, double? lat1, double? lng2, double? lat2, string countryCode, int? mccMncId, Origen? origen, string mcc, string mnc)
        {
            // The caller owns the returned message and must dispose it; the public methods do so
            // with using.
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RawRequestUriBuilder();
            // Reset starts the builder from the base URI each time, so paths and queries from
            // earlier requests are never carried over.
            uri.Reset(endpoint);
            // Escape false keeps the slashes of the fixed path literal. Query values below use
            // escape true, so characters such as spaces or & in countryCode, mcc or mnc are
            // percent-encoded.
            uri.AppendPath("/api/antenas/antenasCercanas", false);
            // Each parameter is appended only when non-null, so a call with every argument null
            // requests the bare path with no query string.
            if (lng1 != null)
            {
                uri.AppendQuery("lng1", lng1.Value, true);
            }
            if (lat1 != null)
            {
                uri.AppendQuery("lat1", lat1.Value, true);
            }
            if (lng2 != null)
            {
                uri.AppendQuery("lng2", lng2.Value, true);
            }
            if (lat2 != null)
            {
                uri.AppendQuery("lat2", lat2.Value, true);
            }
            if (countryCode != null)
            {
                uri.AppendQuery("countryCode", countryCode, true);
            }
            if (mccMncId != null)
            {
                uri.AppendQuery("mccMncId", mccMncId.Value, true);
            }
            if (origen != null)
            {
                // The query carries whatever Origen's ToString returns, while responses carry
                // origen as a JSON integer that DeserializeAntena reads through new Origen(int).
                uri.AppendQuery("origen", origen.Value.ToString(), true);
            }
            if (mcc != null)
            {
                uri.AppendQuery("mcc", mcc, true);
            }
            if (mnc != null)
            {
                uri.AppendQuery("mnc", mnc, true);
            }
            request.Uri = uri;
            // The body is later parsed as JSON whatever Content-Type the server actually returns;
            // this header only states what is accepted.
            request.Headers.Add("Accept", "application/json, text/json");
            return message;
        }

        /// <summary>
        /// Antenas en rango dados dos puntos
        /// </summary>
        /// <param name="lng1"></param>
        /// <param name="lat1"></param>
        /// <param name="lng2"></param>
        /// <param name="lat2"></param>
        /// <param name="countryCode">Código de país en formato ISO 3166-1 alfa-2</param>
        /// <param name="mccMncId">Id del registro MCC/MNC que se quieren las antenas</param>
        /// <param name="origen">Origen de las antenas</param>
        /// <param name="mcc"></param>
        /// <param name="mnc"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<Antena>>> AntenasCercanasAsync(double? lng1 = null, double? lat1 = null, double? lng2 = null, double? lat2 = null, string countryCode = null, int? mccMncId = null, Origen? origen = null, string mcc = null, string mnc = null, CancellationToken cancellationToken = default)
        {
            // Using disposes the message when the method returns or throws, so everything needed
            // from the body is copied into Antena objects before that.
            using var message = CreateAntenasCercanasRequest(lng1, lat1, lng2, lat2, countryCode, mccMncId, origen, mcc, mnc);
            // SendAsync runs the pipeline and stores the result on message.Response; the
            // cancellation token can abort the send.
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            // Only 200 counts as success; any other status, including other 2xx codes such as 204,
            // goes to the throw branch.
            if (message.Response.Status == 200)
            {
                // The token also covers reading the body. Passing default options keeps the
                // System.Text.Json defaults, so comments or trailing commas in the body make the
                // parse throw a JsonException.
                using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                var value = new List<Antenas.Forms.ApiClient.Models.Antena>();
                // EnumerateArray needs an array at the root: an object or scalar body throws
                // InvalidOperationException, and an empty array yields an empty list rather than
                // null.
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    // Elements are converted one by one; a single malformed element throws, and
                    // the call fails without returning a partial list.
                    value.Add(Antenas.Forms.ApiClient.Models.Antena.DeserializeAntena(item));
                }
                // The cast exposes the list read-only, while the raw response stays available for
                // its status and headers.
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>) value, message.Response);
            }
            else
            {
                // The exception is built from the failed response; the async variant lets the
                // response content be read without blocking before the throw.
                throw await _clientDiagnostics.CreateRequestFailedExceptionAsync(message.Response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Antenas en rango dados dos puntos
        /// </summary>
        /// <param name="lng1"></param>
        /// <param name="lat1"></param>
        /// <param name="lng2"></param>
        /// <param name="lat2"></param>
        /// <param name="countryCode">Código de país en formato ISO 3166-1 alfa-2</param>
        /// <param name="mccMncId">Id del registro MCC/MNC que se quieren las antenas</param>
        /// <param name="origen">Origen de las antenas</param>
        /// <param name="mcc"></param>
        /// <param name="mnc"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>> AntenasCercanas(double? lng1 = null, double? lat1 = null, double? lng2 = null, double? lat2 = null, string countryCode = null, int? mccMncId = null, Origen? origen = null, string mcc = null, string mnc = null, CancellationToken cancellationToken = default)
        {
            // Blocking twin of AntenasCercanasAsync: the same request and the same 200-only rule,
            // but Send blocks the calling thread.
            using var message = CreateAntenasCercanasRequest(lng1, lat1, lng2, lat2, countryCode, mccMncId, origen, mcc, mnc);
            _pipeline.Send(message, cancellationToken);
            if (message.Response.Status == 200)
            {
                // Synchronous Parse takes no cancellation token, so cancellation only applies
                // while Send runs.
                using var document = JsonDocument.Parse(message.Response.ContentStream);
                var value = new List<Antenas.Forms.ApiClient.Models.Antena>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    value.Add(Antenas.Forms.ApiClient.Models.Antena.DeserializeAntena(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>) value, message.Response);
            }
            else
            {
                // Synchronous counterpart of the async exception builder, used so this method
                // never awaits.
                throw _clientDiagnostics.CreateRequestFailedException(message.Response);
            }
        }

        /// <summary>
        /// Builds the antenna-list GET from up to five optional filters. For example, countryCode
        /// "ES" with cell 123456789 and the rest null gives ?countryCode=ES&amp;cell=123456789.
        /// </summary>
        internal HttpMessage CreateListaAntenasRequest(string countryCode, int? mccMncId, Origen? origen, int? area, long? cell)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RawRequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/api/antenas/listaAntenas", false);
            if (countryCode != null)
            {
                uri.AppendQuery("countryCode", countryCode, true);
            }
            if (mccMncId != null)
            {
                uri.AppendQuery("mccMncId", mccMncId.Value, true);
            }
            if (origen != null)
            {
                uri.AppendQuery("origen", origen.Value.ToString(), true);
            }
            if (area != null)
            {
                uri.AppendQuery("area", area.Value, true);
            }
            if (cell != null)
            {
                // Cell is a long and is formatted here with the invariant culture, so the digits
                // and any minus sign don't depend on the machine's culture settings.
                uri.AppendQuery("cell", cell.Value.ToString(CultureInfo.InvariantCulture), true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json, text/json");
            return message;
        }

        /// <summary>
        /// Listado de antenas
        /// </summary>
        /// <param name="countryCode">Código de país en formato ISO 3166-1 alfa-2</param>
        /// <param name="mccMncId">Id del registro MCC/MNC que se quieren las antenas</param>
        /// <param name="origen">Origen de las antenas</param>
        /// <param name="area"></param>
        /// <param name="cell"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>>> ListaAntenasAsync(string countryCode = null, int? mccMncId = null, Origen? origen = null, int? area = null, long? cell = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateListaAntenasRequest(countryCode, mccMncId, origen, area, cell);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            // Same 200-only rule and array handling as the nearby-antennas call; each element
            // becomes an Antena.
            if (message.Response.Status == 200)
            {
                using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                var value = new List<Antenas.Forms.ApiClient.Models.Antena>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    value.Add(Antenas.Forms.ApiClient.Models.Antena.DeserializeAntena(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>) value, message.Response);
            }
            else
            {
                // Any non-200 status ends here, and no partial result is returned.
                throw await _clientDiagnostics.CreateRequestFailedExceptionAsync(message.Response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Listado de antenas
        /// </summary>
        /// <param name="countryCode">Código de país en formato ISO 3166-1 alfa-2</param>
        /// <param name="mccMncId">Id del registro MCC/MNC que se quieren las antenas</param>
        /// <param name="origen">Origen de las antenas</param>
        /// <param name="area"></param>
        /// <param name="cell"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>> ListaAntenas(string countryCode = null, int? mccMncId = null, Origen? origen = null, int? area = null, long? cell = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateListaAntenasRequest(countryCode, mccMncId, origen, area, cell);
            _pipeline.Send(message, cancellationToken);
            // The blocking variant shares the request builder with ListaAntenasAsync, so a filter
            // added to one applies to both.
            if (message.Response.Status == 200)
            {
                using var document = JsonDocument.Parse(message.Response.ContentStream);
                var value = new List<Antenas.Forms.ApiClient.Models.Antena>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    value.Add(Antenas.Forms.ApiClient.Models.Antena.DeserializeAntena(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.Antena>) value, message.Response);
            }
            else
            {
                throw _clientDiagnostics.CreateRequestFailedException(message.Response);
            }
        }

        /// <summary>
        /// The countries request takes no parameters, so its URI is always the endpoint plus the
        /// fixed path.
        /// </summary>
        internal HttpMessage CreatePaisesRequest()
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RawRequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/api/antenas/paises", false);
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json, text/json");
            return message;
        }

        /// <summary>
        /// Listado de países
        /// </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.Pais>>> PaisesAsync(CancellationToken cancellationToken = default)
        {
            using var message = CreatePaisesRequest();
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            if (message.Response.Status == 200)
            {
                using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                var value = new List<Antenas.Forms.ApiClient.Models.Pais>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    // Each array element becomes a Pais through Pais.DeserializePais; an empty
                    // array gives an empty list.
                    value.Add(Antenas.Forms.ApiClient.Models.Pais.DeserializePais(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.Pais>) value, message.Response);
            }
            else
            {
                throw await _clientDiagnostics.CreateRequestFailedExceptionAsync(message.Response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Listado de países
        /// </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.Pais>> Paises(CancellationToken cancellationToken = default)
        {
            using var message = CreatePaisesRequest();
            _pipeline.Send(message, cancellationToken);
            // The same 200-only rule applies; the body must be a JSON array, or EnumerateArray
            // throws.
            if (message.Response.Status == 200)
            {
                using var document = JsonDocument.Parse(message.Response.ContentStream);
                var value = new List<Antenas.Forms.ApiClient.Models.Pais>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    value.Add(Antenas.Forms.ApiClient.Models.Pais.DeserializePais(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.Pais>) value, message.Response);
            }
            else
            {
                throw _clientDiagnostics.CreateRequestFailedException(message.Response);
            }
        }

        /// <summary>
        /// CountryCode is the only filter; when it is null no query string is added at all.
        /// </summary>
        internal HttpMessage CreateMccmncRequest(string countryCode)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RawRequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/api/antenas/mccmnc", false);
            if (countryCode != null)
            {
                uri.AppendQuery("countryCode", countryCode, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json, text/json");
            return message;
        }

        /// <summary>
        /// Listado de códigos MCC y MNC
        /// </summary>
        /// <param name="countryCode">Código de país en el cual filtrar los datos. Código en formato ISO 3166-1 alfa-2</param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.MccMnc>>> MccmncAsync(string countryCode = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateMccmncRequest(countryCode);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            // On 200 the body is read as an array of MccMnc objects; any other status throws.
            if (message.Response.Status == 200)
            {
                using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                var value = new List<Antenas.Forms.ApiClient.Models.MccMnc>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    value.Add(Antenas.Forms.ApiClient.Models.MccMnc.DeserializeMccMnc(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.MccMnc>) value, message.Response);
            }
            else
            {
                throw await _clientDiagnostics.CreateRequestFailedExceptionAsync(message.Response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Listado de códigos MCC y MNC
        /// </summary>
        /// <param name="countryCode">Código de país en el cual filtrar los datos. Código en formato ISO 3166-1 alfa-2</param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<Antenas.Forms.ApiClient.Models.MccMnc>> Mccmnc(string countryCode = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateMccmncRequest(countryCode);
            _pipeline.Send(message, cancellationToken);
            // Blocking twin of MccmncAsync with the same request and parsing; cancellation covers
            // only the send.
            if (message.Response.Status == 200)
            {
                using var document = JsonDocument.Parse(message.Response.ContentStream);
                var value = new List<Antenas.Forms.ApiClient.Models.MccMnc>();
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    value.Add(Antenas.Forms.ApiClient.Models.MccMnc.DeserializeMccMnc(item));
                }
                return Response.FromValue((IReadOnlyList<Antenas.Forms.ApiClient.Models.MccMnc>) value, message.Response);
            }
            else
            {
                throw _clientDiagnostics.CreateRequestFailedException(message.Response);
            }
        }

        /// <summary>
        /// Latitude and longitude are each optional; with both null the geocode request carries no
        /// coordinates, and with one null only the other is sent.
        /// </summary>
        internal HttpMessage CreateGeocodeRequest(double? latitude, double? longitude)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RawRequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/api/antenas/geocode", false);
            if (latitude != null)
            {
                uri.AppendQuery("latitude", latitude.Value, true);
            }
            if (longitude != null)
            {
                uri.AppendQuery("longitude", longitude.Value, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json, text/json");
            return message;
        }

        /// <summary>
        /// Basado en la latitud y longitud retorna el código del país
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<Antenas.Forms.ApiClient.Models.Pais>> GeocodeAsync(double? latitude = null, double? longitude = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateGeocodeRequest(latitude, longitude);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            // Unlike the list calls, the body here is one object passed whole to DeserializePais,
            // not enumerated as an array.
            if (message.Response.Status == 200)
            {
                using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                // The JsonDocument is disposed when the method ends, which DeserializePais has to
                // tolerate by copying what it reads.
                return Response.FromValue(Antenas.Forms.ApiClient.Models.Pais.DeserializePais(document.RootElement), message.Response);
            }
            else
            {
                throw await _clientDiagnostics.CreateRequestFailedExceptionAsync(message.Response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Basado en la latitud y longitud retorna el código del país
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<Antenas.Forms.ApiClient.Models.Pais> Geocode(double? latitude = null, double? longitude = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateGeocodeRequest(latitude, longitude);
            _pipeline.Send(message, cancellationToken);
            // Same single-object handling as GeocodeAsync, but blocking and without cancellation
            // during parsing.
            if (message.Response.Status == 200)
            {
                using var document = JsonDocument.Parse(message.Response.ContentStream);
                return Response.FromValue(Antenas.Forms.ApiClient.Models.Pais.DeserializePais(document.RootElement), message.Response);
            }
            else
            {
                throw _clientDiagnostics.CreateRequestFailedException(message.Response);
            }
        }
    }
}

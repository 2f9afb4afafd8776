/*
 * Keeps the country list and the MCC/MNC operator list in memory and serves lookups from them. The
 * constructor seeds both lists from the on-device cache, InicializarOffline fills any list still
 * missing from zipped JSON embedded in the assembly, and Inicializar replaces them with API data
 * when a cache entry has expired or the cache is ignored. DescargarLogos saves each operator's
 * logo file into a cache subdirectory, and Refrescar runs Inicializar and then DescargarLogos,
 * recording their errors instead of throwing them. The two initializers share the _inicializando
 * flag, so a call made while either one is running returns at once without waiting for it.
 */
using Antenas.Forms.ApiClient.Models;
using Antenas.Forms.Interfaces;
using Microsoft.AppCenter.Crashes;
using MonkeyCache;
using MonkeyCache.FileStore;
using Polly;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Antenas.Forms.Services
{
    public class DataService : IDataService
    {
        /// <summary>
        /// Null until the cache, the embedded data or the API supplies a list; every lookup returns
        /// null in that state.
        /// </summary>
        private IReadOnlyList<MccMnc> _mccMnc;
        private readonly IAntenasApiRestClient _client;
        private readonly Polly.Retry.AsyncRetryPolicy retryPolicy;
        private IReadOnlyList<Pais> _paises;
        private const string KEY_PAIS = "paises";
        private const string KEY_MCCMNC = "mccmnc";
        public const string LOGOS_DIR = "logos";
        /// <summary>
        /// Shared by InicializarOffline and Inicializar; it is reset in their finally blocks so
        /// that a failed load does not block later calls.
        /// </summary>
        private volatile bool _inicializando;
        private bool _descargandoLogos;

        public DataService(IAntenasApiRestClient client)
        {
            Barrel.ApplicationId = "Antenas";
            // These stay null when nothing is cached, and InicializarOffline fills only the lists
            // that are still null.
            _paises = Barrel.Current.Get<List<Pais>>(KEY_PAIS);
            _mccMnc = Barrel.Current.Get<List<MccMnc>>(KEY_MCCMNC);
            _client = client;
            // Handles only these two exception types, with five retries after waits of 2, 4, 8, 16
            // and 32 seconds (2^attempt). That is 62 seconds of waiting in total before the last
            // failure reaches the caller.
            retryPolicy = Policy
                .Handle<Azure.RequestFailedException>()
                .Or<HttpRequestException>()
                .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
        }

        public async Task InicializarOffline()
        {
            if (_inicializando) return;
            try
            {
                _inicializando = true;
                var assembly = typeof(DataService).GetTypeInfo().Assembly;
                // The embedded zip must contain an entry named paises.json whose root is a JSON
                // array. Each element of that array becomes one Pais.
                var paisesStream = assembly.GetManifestResourceStream("Antenas.Forms.Resources.paises.zip");
                using (var zipArchive = new ZipArchive(paisesStream))
                using (var doc = await JsonDocument.ParseAsync(zipArchive.GetEntry("paises.json").Open()).ConfigureAwait(false))
                {
                    var paises = new List<Pais>();
                    foreach (var json in doc.RootElement.EnumerateArray())
                    {
                        paises.Add(Pais.DeserializePais(json));
                    }
                    // The lists kept in the cache are newer than the offline data.
                    _paises ??= paises;
                }
                var mccMncStream = assembly.GetManifestResourceStream("Antenas.Forms.Resources.mccmnc.zip");
                using (var zipArchive = new ZipArchive(mccMncStream))
                using (var doc = await JsonDocument.ParseAsync(zipArchive.GetEntry("mccmnc.json").Open()).ConfigureAwait(false))
                {
                    var mccMnc = new List<MccMnc>();
                    foreach (var json in doc.RootElement.EnumerateArray())
                    {
                        mccMnc.Add(MccMnc.DeserializeMccMnc(json));
                    }
                    // Same rule as for the countries: a list loaded from the cache is not
                    // replaced.
                    _mccMnc ??= mccMnc;
                }
            }
            catch(Exception e)
            {
                Crashes.TrackError(e);
                throw;
            }
            finally
            {
                _inicializando = false;
            }
        }

        public async Task Inicializar(Action<float> progreso, bool ignorarCache)
        {
            if (_inicializando) return;
            try
            {
                _inicializando = true;

                // Countries are fetched only when the caller forces it or the cached entry has
                // expired. Otherwise the list loaded by the constructor is kept and no progress is
                // reported.
                if (ignorarCache || Barrel.Current.IsExpired(KEY_PAIS))
                {
                    try
                    {
                        var paises = await retryPolicy.ExecuteAsync(() => _client.PaisesAsync());
                        // A failed or empty response keeps the current list. That list, which may
                        // be null, is still written back at the next step, which gives it a fresh
                        // cache lifetime.
                        if (paises?.Value?.Count > 0)
                            _paises = paises.Value;
                    }
                    catch (Exception)
                    {
                    }
                    Barrel.Current.Add(KEY_PAIS, _paises, Constantes.DURACION_CACHE);
                    // Half of the progress, reported only when the countries were refreshed.
                    progreso?.Invoke(.5f);
                }

                if (ignorarCache || Barrel.Current.IsExpired(KEY_MCCMNC))
                {
                    try
                    {
                        // The client is called with null as its only argument.
                        var mccmnc = await retryPolicy.ExecuteAsync(() => _client.MccmncAsync(null));
                        if (mccmnc?.Value?.Count > 0)
                            _mccMnc = mccmnc.Value;
                    }
                    catch (Exception)
                    {
                    }
                    Barrel.Current.Add(KEY_MCCMNC, _mccMnc, Constantes.DURACION_CACHE);
                    progreso?.Invoke(1f);
                }

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                throw;
            }
            finally
            {
                _inicializando = false;
            }
        }

        public MccMnc GetMccMnc(string mcc, string mnc)
        {
            // Reading the field once means that a list swapped in by Inicializar during the query
            // cannot affect a lookup already in progress.
            var lista = _mccMnc;
            if (lista == null) return null;
            return lista.Where(m => m.Mcc == mcc && m.Mnc == mnc).FirstOrDefault();
        }

        public MccMnc GetMccMnc(int id)
        {
            var lista = _mccMnc;
            if (lista == null) return null;
            return lista.Where(m => m.Id == id).FirstOrDefault();
        }

        public IEnumerable<MccMnc> GetMccMnc(string countryCode)
        {
            var lista = _mccMnc;
            if (lista == null) return null;
            // The result is lazy: filtering and sorting run when the caller enumerates it, against
            // the list captured here.
            return lista.Where(m => m.CountryCode == countryCode).OrderBy(m => m.Mcc).ThenBy(m => m.Mnc);
        }

        public IReadOnlyList<Pais> GetPaises()
        {
            return _paises;
        }

        public Pais GetPais(string countryCode)
        {
            // Returns null both when no country list is loaded and when no country matches.
            return _paises?.Where(p => p.CountryCode == countryCode).FirstOrDefault();
        }

        public async Task DescargarLogos(Action<float> progreso, bool ignorarCache)
        {
            // When no operator list is loaded or a download is already running, the method returns
            // without reporting any progress.
            if (_mccMnc == null || _descargandoLogos) return;
            try
            {
                _descargandoLogos = true;

                using var cl = new HttpClient();
                var cacheDir = Path.Combine(FileSystem.CacheDirectory, LOGOS_DIR);
                if (!Directory.Exists(cacheDir))
                {
                    Directory.CreateDirectory(cacheDir);
                }
                // The trailing separator makes the StartsWith test below reject sibling folders
                // such as "logos2" that share the same prefix.
                var cacheRoot = Path.GetFullPath(cacheDir);
                if (!cacheRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    cacheRoot += Path.DirectorySeparatorChar;

                // total counts only operators that have a logo, so it is at least 1 whenever the
                // loop body runs, and the division in the finally block never divides by zero.
                var total = _mccMnc.Where(m => !string.IsNullOrEmpty(m.Logo)).Count();
                var cnt = 0;

                if (ignorarCache)
                {
                    // Clearing the folder forces every logo to download again, because existing
                    // files are otherwise skipped.
                    foreach (var f in Directory.EnumerateFiles(cacheDir))
                    {
                        File.Delete(f);
                    }
                }

                foreach (var m in _mccMnc)
                {
                    if (!string.IsNullOrEmpty(m.Logo))
                    {
                        try
                        {
                            cnt++;
                            string url = $"{Constantes.LogosUrl}{m.Logo}";
                            // A Logo value that is rooted or climbs out with ".." resolves outside
                            // cacheRoot and is skipped.
                            var outFile = Path.GetFullPath(Path.Combine(cacheDir, m.Logo));
                            if (!outFile.StartsWith(cacheRoot, StringComparison.Ordinal))
                                continue;
                            if (File.Exists(outFile))
                                continue;
                            // A failed download is swallowed, so one bad logo does not stop the
                            // rest.
                            byte[] res = await cl.GetByteArrayAsync(url);
                            if (res != null)
                            {
                                File.WriteAllBytes(outFile, res);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // This also runs after each continue, so skipped logos still advance
                            // progress: with 4 logos it reports 0.25, 0.5, 0.75 and 1.
                            progreso?.Invoke((float)cnt / total);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the initializers, this method records the error and does not rethrow it.
                Crashes.TrackError(e);
            }
            finally
            {
                _descargandoLogos = false;
            }
        }

        public async Task Refrescar(bool ignorarCache = false)
        {
            try
            {
                // A failed refresh of the lists still leaves the logo download to run on whatever
                // lists are currently loaded.
                await Inicializar(null, ignorarCache);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            try
            {
                await DescargarLogos(null, ignorarCache);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public class MyClientOptions : Azure.Core.ClientOptions { }
    }
}

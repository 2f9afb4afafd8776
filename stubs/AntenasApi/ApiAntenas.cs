// Stand-in for the app's web API: serves countries, MCC/MNC rows, antennas in a box, the country
// of a point and operator logos from its own data files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace AntenasApi
{
    public static class ApiAntenas
    {
        public const int MaxAntenas = 100;

        public static WebApplication Crear(string[] args)
        {
            var app = WebApplication.CreateSlimBuilder(args).Build();
            var datos = Path.Combine(AppContext.BaseDirectory, "Data");
            List<JsonObject> Leer(string nombre) =>
                JsonNode.Parse(File.ReadAllText(Path.Combine(datos, nombre + ".json"))).AsArray().Select(n => n.AsObject()).ToList();
            var paises = Leer("paises");
            var mccmnc = Leer("mccmnc");
            var antenas = Leer("antenas");
            double D(JsonObject o, string k) => o[k].GetValue<double>();
            string S(JsonObject o, string k) => o[k]?.GetValue<string>();
            object Pais(JsonObject p) => new
            {
                countryCode = S(p, "countryCode"), countryName = S(p, "countryName"), latitude = D(p, "latitude"), longitude = D(p, "longitude")
            };

            app.MapGet("/api/antenas/paises", () => Results.Json(paises.Select(Pais)));

            app.MapGet("/api/antenas/mccmnc", (string countryCode) =>
                Results.Json(mccmnc.Where(m => countryCode == null || S(m, "countryCode") == countryCode)));

            app.MapGet("/api/antenas/antenasCercanas", (double lng1, double lat1, double lng2, double lat2, string countryCode, int? mccMncId, string origen, string mcc, string mnc) =>
            {
                var ids = mccmnc.Where(m => (mcc == null || S(m, "mcc") == mcc) && (mnc == null || S(m, "mnc") == mnc))
                                .Select(m => m["id"].GetValue<int>()).ToHashSet();
                return Results.Json(antenas.Where(a =>
                        D(a, "longitud") >= Math.Min(lng1, lng2) && D(a, "longitud") <= Math.Max(lng1, lng2) &&
                        D(a, "latitud") >= Math.Min(lat1, lat2) && D(a, "latitud") <= Math.Max(lat1, lat2) &&
                        (countryCode == null || S(a, "countryCode") == countryCode) &&
                        (origen == null || a["origen"].GetValue<int>().ToString(CultureInfo.InvariantCulture) == origen) &&
                        (mccMncId == null || a["mccMncId"].GetValue<int>() == mccMncId) &&
                        ids.Contains(a["mccMncId"].GetValue<int>()))
                    .Take(MaxAntenas));
            });

            app.MapGet("/api/antenas/geocode", (double latitude, double longitude) =>
            {
                var pais = paises.Where(p => latitude >= D(p, "minLat") && latitude <= D(p, "maxLat") && longitude >= D(p, "minLng") && longitude <= D(p, "maxLng"))
                                 .OrderBy(p => (D(p, "maxLat") - D(p, "minLat")) * (D(p, "maxLng") - D(p, "minLng")))
                                 .FirstOrDefault();
                return pais == null ? Results.NotFound() : Results.Json(Pais(pais));
            });

            app.MapGet("/Images/Logos/{logo}", (string logo) =>
                mccmnc.Any(m => S(m, "logo") == logo) ? Results.File(Path.Combine(datos, "logo.png"), "image/png") : Results.NotFound());

            return app;
        }
    }
}

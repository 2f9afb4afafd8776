using System.Linq;
using AntenasApi;
using Microsoft.AspNetCore.Builder;

namespace Antenas.Tests
{
    /// <summary>The API stand-in, started once on 127.0.0.1 for the tests that need it.</summary>
    public static class Api
    {
        private static string _url;

        public static string Url
        {
            get
            {
                lock (typeof(Api))
                {
                    if (_url == null)
                        _url = Iniciar("http://127.0.0.1:0").Urls.First();
                    return _url;
                }
            }
        }

        /// <summary>Starts one more instance, e.g. on the address of an API that was down.</summary>
        public static WebApplication Iniciar(string url)
        {
            var app = ApiAntenas.Crear(new[] { "--urls", url, "--Logging:LogLevel:Default", "Warning" });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }
}

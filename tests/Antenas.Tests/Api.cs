using System.Linq;
using AntenasApi;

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
                    {
                        var app = ApiAntenas.Crear(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });
                        app.StartAsync().GetAwaiter().GetResult();
                        _url = app.Urls.First();
                    }
                    return _url;
                }
            }
        }
    }
}

// Stand-in for what Xamarin.Forms.Platform.Android gives Xamarin.Forms: the UI thread and the
// platform services.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    /// <summary>The phone's UI thread: one thread that runs what is posted to it, in order.</summary>
    public class HiloUI : SynchronizationContext
    {
        private readonly BlockingCollection<(Action accion, bool cuenta)> _cola = new BlockingCollection<(Action, bool)>();
        private readonly Thread _hilo;
        private long _ultimaActividad = DateTime.UtcNow.Ticks;

        public HiloUI()
        {
            _hilo = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (accion, cuenta) in _cola.GetConsumingEnumerable())
                {
                    try { accion(); }
                    catch (Exception e) { Console.Error.WriteLine($"ui: {e}"); }
                    if (cuenta) Interlocked.Exchange(ref _ultimaActividad, DateTime.UtcNow.Ticks);
                }
            }) { IsBackground = true, Name = "UI" };
            _hilo.Start();
        }

        public bool EsActual => Thread.CurrentThread == _hilo;

        public DateTime UltimaActividad => new DateTime(Interlocked.Read(ref _ultimaActividad), DateTimeKind.Utc);

        /// <summary>Work of the app: the screen is not settled while it comes.</summary>
        public override void Post(SendOrPostCallback d, object state) => Poner(() => d(state), true);

        /// <summary>Work of the host or of animation ticks, which does not keep the screen from settling.</summary>
        public void PostSinActividad(Action accion) => Poner(accion, false);

        private void Poner(Action accion, bool cuenta)
        {
            if (cuenta) Interlocked.Exchange(ref _ultimaActividad, DateTime.UtcNow.Ticks);
            if (!_cola.IsAddingCompleted) _cola.Add((accion, cuenta));
        }

        public override void Send(SendOrPostCallback d, object state) => Ejecutar(() => d(state));

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Ejecutar(Action accion)
        {
            if (EsActual) { accion(); return; }
            var hecho = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            PostSinActividad(() => { try { accion(); hecho.SetResult(true); } catch (Exception e) { hecho.SetException(e); } });
            hecho.Task.GetAwaiter().GetResult();
        }

        public void Detener() => _cola.CompleteAdding();
    }

    internal class Servicios : IPlatformServices
    {
        private readonly HiloUI _ui;

        public Servicios(HiloUI ui) => _ui = ui;

        public bool IsInvokeRequired => !_ui.EsActual;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas Android reports whether the phone is set to dark or light.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new Reloj(_ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Header => 14, NamedSize.Caption => 12,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The token is ignored here, while Android's own service passes it to the HTTP request.
        /// </summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri);

        /// <summary>
        /// Throws here, whereas Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the address; Android starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"device: open {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>
        /// Every view measures 100 by 20 here, while Android measures the native view within the
        /// given limits.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>Animation ticks at 60 per second on the UI thread.</summary>
    internal class Reloj : Ticker
    {
        private readonly HiloUI _ui;
        private Timer _timer;

        public Reloj(HiloUI ui) => _ui = ui;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => _ui.PostSinActividad(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    public class RecursosSistema : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

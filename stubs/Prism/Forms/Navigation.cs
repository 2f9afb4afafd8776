// Stand-in for Prism.Forms (Prism.Navigation): navigation by name and by path, with Prism's
// Initialize / OnNavigatedFrom / OnNavigatedTo / Destroy calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        bool ContainsKey(string key);
        object this[string key] { get; }
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
    }

    /// <summary>Navigation service of one page (or of the application, with no page).</summary>
    public class PageNavigationService : INavigationService
    {
        private readonly Func<string, Page> _crearPagina;

        public PageNavigationService(Func<string, Page> crearPagina, Page page)
        {
            _crearPagina = crearPagina;
            Page = page;
        }

        public Page Page { get; }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters ??= new NavigationParameters();
            try
            {
                Page contenedor = null;
                Page nueva = null;
                // Each segment is used whole as a page name here, so a query such as ?id=1 is not
                // read into parameters, and a leading slash does not reset the main page as
                // Prism's absolute navigation does.
                foreach (var segmento in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    nueva = _crearPagina(segmento);
                    Llamar<IInitialize>(nueva, vm => vm.Initialize(parameters));
                    if (contenedor is NavigationPage np)
                        await np.PushAsync(nueva, false);
                    else if (contenedor == null && Page == null)
                        Application.Current.MainPage = nueva;
                    else if (contenedor == null)
                    {
                        var anterior = Mostrada(Page);
                        // Pushes run without animation here, whereas Prism animates them by
                        // default.
                        await Page.Navigation.PushAsync(nueva, false);
                        Llamar<INavigatedAware>(anterior, vm => vm.OnNavigatedFrom(parameters));
                    }
                    contenedor = nueva;
                }
                Llamar<INavigatedAware>(Mostrada(nueva), vm => vm.OnNavigatedTo(parameters));
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        public async Task<INavigationResult> GoBackAsync()
        {
            try
            {
                // The navigation page's Popped event makes Prism's calls, as for the system back button.
                var quitada = await Page.Navigation.PopAsync(false);
                return new NavigationResult { Success = quitada != null };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        /// <summary>Prism's calls when a navigation page pops a page, by GoBackAsync or by the back button.</summary>
        internal static void AlQuitar(NavigationPage np, Page quitada)
        {
            // These parameters stay empty here, whereas Prism adds the navigation mode, Back, so a
            // view model can tell a return.
            var parametros = new NavigationParameters();
            Llamar<INavigatedAware>(quitada, vm => vm.OnNavigatedFrom(parametros));
            Llamar<INavigatedAware>(np.CurrentPage, vm => vm.OnNavigatedTo(parametros));
            Llamar<IDestructible>(quitada, vm => vm.Destroy());
        }

        private static Page Mostrada(Page page) => page is NavigationPage np ? np.CurrentPage ?? np : page;

        private static void Llamar<T>(Page page, Action<T> accion) where T : class
        {
            if (page?.BindingContext is T vm)
                accion(vm);
        }
    }
}

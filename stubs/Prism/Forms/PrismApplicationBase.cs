// Stand-in for Prism.Forms (Prism.PrismApplicationBase): the application with its container,
// page registry and navigation service.
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer initializer)
        {
            var registro = CreateContainerExtension();
            Container = (IContainerProvider)registro;
            ViewModelLocator.ViewModelFactory = CrearViewModel;
            NavigationService = new PageNavigationService(CrearPagina, null);
            // Prism registers its navigation service and more at this point, while this stub
            // registers only dialogs and passes each view model its page's navigation service.
            registro.RegisterSingleton<Prism.Services.IPageDialogService, Prism.Services.PageDialogService>();
            initializer?.RegisterTypes(registro);
            RegisterTypes(registro);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        /// <summary>The container: an object that is both the registry and the provider.</summary>
        protected abstract IContainerRegistry CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        /// <summary>Page types registered for navigation, by name.</summary>
        protected internal IDictionary<string, Type> Paginas { get; } = new Dictionary<string, Type>();

        private Page CrearPagina(string nombre)
        {
            if (!Paginas.TryGetValue(nombre, out var tipo))
                throw new ContainerResolutionException(null, new KeyNotFoundException($"La página {nombre} no está registrada para navegar"));
            var page = (Page)Container.Resolve(tipo);
            if (page.BindingContext == null)
                ViewModelLocator.Autowire(page);
            if (page is NavigationPage np)
                np.Popped += (s, e) => PageNavigationService.AlQuitar(np, e.Page);
            return page;
        }

        private object CrearViewModel(Page page)
        {
            var tipo = page.GetType();
            // A page type whose name ends in View maps to a name ending in ViewViewModel here,
            // whereas Prism appends only Model.
            var nombre = tipo.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
            var vmTipo = tipo.Assembly.GetType(nombre);
            return vmTipo == null ? null : Container.Resolve(vmTipo, new PageNavigationService(CrearPagina, page));
        }
    }
}

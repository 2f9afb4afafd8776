/*
 * Common base for the view models: it keeps the Prism navigation service for subclasses, a
 * bindable Title, and empty virtual navigation and lifecycle hooks that subclasses override as
 * needed, calling the base version as PreferenciasPageViewModel and SuscripcionPageViewModel do.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace Antenas.Forms.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, INavigatedAware, IDestructible
    {
        protected INavigationService NavigationService { get; private set; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }


        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
            
        }
    }
}

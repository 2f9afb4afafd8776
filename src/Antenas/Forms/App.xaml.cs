/*
 * Bootstraps a Prism application on the DryIoc container: RegisterTypes fills the container with
 * the navigable pages and the API, data, billing, ads, review and location services, and
 * OnInitialized then navigates to the start page. App Center analytics and crash reporting begin
 * in OnStart, and the location service is started on resume and stopped on sleep, with its
 * failures reported as handled errors rather than thrown.
 */
using Prism;
using Prism.Ioc;
using System;
using Prism.DryIoc;
using Xamarin.Forms;
using Antenas.Forms.Views;
using Antenas.Forms.Interfaces;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Antenas.Forms;
using Microsoft.AppCenter.Analytics;
using Antenas.Forms.Services;
using Antenas.Forms.ApiClient;
using Azure.Core.Pipeline;

namespace Antenas.Forms
{
    public partial class App : PrismApplication
    {
      

      

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();

            // The path pushes MainPage inside MyNavigationPage; both names resolve only because
            // they are registered for navigation in RegisterTypes.
            var result = await NavigationService.NavigateAsync("MyNavigationPage/MainPage");

            // A failed navigation is not rethrown, so startup continues and the exception is only
            // written to the console.
            if (!result.Success)
            {
                System.Console.WriteLine($"excepcion: {result.Exception}");

                if (result.Exception is Prism.Ioc.ContainerResolutionException notSoSilentContainerResolutionException)
                {
                    foreach (var error in notSoSilentContainerResolutionException.GetErrors())
                    {
                    }
                }
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<MyNavigationPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<PreferenciasPage>();
            containerRegistry.RegisterForNavigation<SuscripcionPage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<InitDialog>();

            var opciones = new Services.DataService.MyClientOptions();
            // One client instance is built here and reused; it reads Constantes.ApiUrl once, so
            // changing that property later does not affect this client.
            containerRegistry.RegisterInstance<IAntenasApiRestClient>(new AntenasApiRestClient(new ClientDiagnostics(opciones), Azure.Core.Pipeline.HttpPipelineBuilder.Build(opciones), Constantes.ApiUrl));
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<IInAppBillingHelper, InAppBillingHelper>();
            containerRegistry.RegisterSingleton<IAdsService, AdsService>();
            containerRegistry.RegisterSingleton<IReviewService, ReviewService>();
            containerRegistry.RegisterSingleton<ILocationService, LocationService>();
        }

        protected override void OnStart()
        { 
            base.OnStart();
            AppCenter.Start("ios={IOS_APP_SECRET};" +
                      "android={ANDROID_APP_SECRET}",
                      typeof(Analytics), typeof(Crashes));
        }

        protected override async void OnResume()
        {
            base.OnResume();
            try
            {
                // The method is async void, so an exception not caught here would escape to the
                // caller's context; failures are instead sent to App Center as handled errors.
                await Container.Resolve<ILocationService>().Iniciar();
            }
            catch(Exception x)
            {
                Crashes.TrackError(x);
            }
        }

        protected override void OnSleep()
        {
            try
            {
                Container.Resolve<ILocationService>().Detener();
            }
            catch (Exception x)
            {
                Crashes.TrackError(x);
            }
            base.OnSleep();            
        }

        
    }
}

// Stand-in for Prism.DryIoc.Forms: PrismApplication with its container on
// Microsoft.Extensions.DependencyInjection.
using System;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override IContainerRegistry CreateContainerExtension() => new Contenedor(this);

        private class Contenedor : IContainerRegistry, IContainerProvider
        {
            private readonly PrismApplication _app;
            private readonly ServiceCollection _servicios = new ServiceCollection();
            private IServiceProvider _proveedor;

            public Contenedor(PrismApplication app) => _app = app;

            /// <summary>
            /// The provider is built at the first resolve, so later registrations are not seen,
            /// whereas DryIoc accepts registrations at any time.
            /// </summary>
            private IServiceProvider Proveedor => _proveedor ??= _servicios.BuildServiceProvider();

            public IContainerRegistry Register<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            {
                _servicios.AddTransient<TFrom, TTo>();
                return this;
            }

            public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            {
                _servicios.AddSingleton<TFrom, TTo>();
                return this;
            }

            public IContainerRegistry RegisterInstance<TInterface>(TInterface instance) where TInterface : class
            {
                _servicios.AddSingleton(instance);
                return this;
            }

            public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
            {
                _app.Paginas[name ?? typeof(TView).Name] = typeof(TView);
                return this;
            }

            public object Resolve(Type type, params object[] parameters)
            {
                try
                {
                    if (parameters.Length == 0 && Proveedor.GetService(type) is object registrado)
                        return registrado;
                    return ActivatorUtilities.CreateInstance(Proveedor, type, parameters);
                }
                catch (Exception e)
                {
                    throw new ContainerResolutionException(type, e);
                }
            }
        }
    }
}

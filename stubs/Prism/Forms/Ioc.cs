// Stand-in for Prism.Forms (Prism.Ioc): the container's registry and provider as the app calls them.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : class, TFrom where TFrom : class;
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : class, TFrom where TFrom : class;
        IContainerRegistry RegisterInstance<TInterface>(TInterface instance) where TInterface : class;
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;
    }

    public interface IContainerProvider
    {
        /// <summary>Resolves the type; extra arguments fill constructor parameters the container lacks.</summary>
        object Resolve(Type type, params object[] parameters);
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public class ContainerResolutionException : Exception
    {
        public Type ServiceType { get; }

        public ContainerResolutionException(Type serviceType, Exception innerException)
            : base($"No se pudo resolver {serviceType?.FullName}", innerException)
        {
            ServiceType = serviceType;
        }

        /// <summary>Each error met while resolving, outermost first, keyed by the type it concerns.</summary>
        public IReadOnlyDictionary<Type, Exception> GetErrors()
        {
            var errores = new Dictionary<Type, Exception>();
            for (Exception e = InnerException; e != null; e = e.InnerException)
                errores[e.GetType()] = e;
            return errores;
        }
    }
}

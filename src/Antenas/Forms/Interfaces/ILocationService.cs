using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Antenas.Forms.Interfaces
{
    /// <summary>
    /// ObtenerUbicacion may return stale values between Detener and Iniciar.
    /// </summary>
    public interface ILocationService
    {
        // Notar que estos valores no estarán actualizados mientras el service está detenido.
        Task<Location> ObtenerUbicacion();

        // Comienza a obtener la ubicación
        Task Iniciar();

        // Se detiene y libera la ubicación
        Task Detener();
        Task<bool> CheckPrerequisites();
    }
}

/*
 * Mutable store product record with SKU, name, description, a decimal price with its localized
 * text, and a purchase TipoEstado.
 */
using System.Reactive.Subjects;

namespace Antenas.Forms.Models
{
    public class Producto
    {
        public string Sku { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public decimal Precio { get; set; }
        public string PrecioLocalizado { get; set; }
        public Interfaces.TipoEstado Estado { get; set; }
    }
}

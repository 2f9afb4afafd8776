namespace Antenas.Forms.Models
{
    /// <summary>
    /// An antenna as the map shows it, joined with its operator.
    /// </summary>
    public class Antena
    {
        public int Id { get; set; }
        public string Mcc { get; set; }
        public string Mnc { get; set; }
        public string Operador { get; set; }
        public string Descripcion { get; set; }
        public LatLng Location { get; set; }

        /// <summary>
        /// Distance in whole metres from the GPS centre; null while there is none.
        /// </summary>
        public int? Distancia { get; set; }

        public string DistanciaFormat => Distancia == null ? string.Empty
            : Distancia < 1000 ? $"{Distancia} m" : $"{Distancia / 1000.0:0.0} km";
    }
}

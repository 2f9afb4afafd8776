namespace Antenas.Forms.Models
{
    public class LatLng
    {
        public LatLng()
        {
        }

        public LatLng(double lat, double lng)
        {
            this.lat = lat;
            this.lng = lng;
        }

        public double lat { get; set; }
        public double lng { get; set; }

        /// <summary>
        /// 0,0 is the value of a position that was never set.
        /// </summary>
        public bool IsNull() => lat == 0 && lng == 0;
    }
}

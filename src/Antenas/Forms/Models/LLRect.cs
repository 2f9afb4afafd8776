/*
 * Latitude/longitude box given by the nw and se corners that ToLLRect fills.
 */
namespace Antenas.Forms.Models
{
    public class LLRect
    {
        public LatLng nw { get; set; }
        public LatLng se { get; set; }
    }
}

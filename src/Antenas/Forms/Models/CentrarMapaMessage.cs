/*
 * Holds a Location, a SetHome flag and a Bounds box, with no logic.
 */
using Mapsui;

namespace Antenas.Forms.Models
{
    public class CentrarMapaMessage
    {
        public LatLng Location { get; set; }
        public bool SetHome { get; set; }
        public MRect Bounds { get; set; }
    }
}

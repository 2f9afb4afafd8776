/*
 * Converts Mapsui's spherical-mercator points, boxes and resolutions into latitude/longitude and
 * zoom levels.
 */
using System;
using Antenas.Forms.Models;
using Mapsui;
using Mapsui.Projection;

namespace Antenas.Forms.Extensions
{
    public static class MapaExtensions
    {
        /// <summary>
        /// Resolution of zoom level 0 in web mercator, in metres per pixel.
        /// </summary>
        private const double ResolucionZoom0 = 2 * Math.PI * 6378137 / 256;

        public static LatLng ToLatLng(this MPoint point)
        {
            var lonLat = SphericalMercator.ToLonLat(point.X, point.Y);
            return new LatLng(lonLat.Y, lonLat.X);
        }

        /// <summary>
        /// Mercator Y grows northward, so the north-west corner takes MinX with MaxY.
        /// </summary>
        public static LLRect ToLLRect(this MRect rect) => new LLRect
        {
            nw = new MPoint(rect.MinX, rect.MaxY).ToLatLng(),
            se = new MPoint(rect.MaxX, rect.MinY).ToLatLng()
        };

        /// <summary>
        /// Rounds log2 of the ratio to zoom 0: a resolution of about 152.87 m/px gives log2(1024) =
        /// 10.
        /// </summary>
        public static int ToZoomLevel(this double resolution) =>
            (int)Math.Round(Math.Log(ResolucionZoom0 / resolution, 2));
    }
}

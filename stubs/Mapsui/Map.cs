// Stand-in for Mapsui: the map, its points, boxes, layers, widgets and projection; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mapsui
{
    public class MPoint
    {
        public MPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class MRect
    {
        public MRect(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }
        public MPoint Min => new MPoint(MinX, MinY);
        public MPoint Max => new MPoint(MaxX, MaxY);
        public MPoint Centroid => new MPoint((MinX + MaxX) / 2, (MinY + MaxY) / 2);
    }

    public class Map
    {
        /// <summary>Web-mercator resolutions (metres per pixel) of zoom levels 0 to 20.</summary>
        internal static readonly IReadOnlyList<double> NivelesZoom =
            Enumerable.Range(0, 21).Select(z => 2 * Math.PI * 6378137 / 256 / Math.Pow(2, z)).ToList();

        public string CRS { get; set; }
        public Projection.ITransformation Transformation { get; set; }
        public IList<Layers.ILayer> Layers { get; } = new List<Layers.ILayer>();
        public IList<Widgets.IWidget> Widgets { get; } = new List<Widgets.IWidget>();
        public IReadOnlyList<double> Resolutions => NivelesZoom;
    }
}

namespace Mapsui.Projection
{
    public interface ITransformation
    {
    }

    /// <summary>
    /// This stub's transformation converts nothing, whereas Mapsui's converts coordinates between
    /// EPSG:4326 and EPSG:3857.
    /// </summary>
    public class MinimalTransformation : ITransformation
    {
    }

    /// <summary>Spherical (web) mercator, EPSG:3857.</summary>
    public static class SphericalMercator
    {
        private const double Radio = 6378137;

        public static MPoint FromLonLat(double lon, double lat)
        {
            var x = lon * Math.PI / 180 * Radio;
            var y = Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360)) * Radio;
            return new MPoint(x, y);
        }

        public static MPoint ToLonLat(double x, double y)
        {
            var lon = x / Radio * 180 / Math.PI;
            var lat = (2 * Math.Atan(Math.Exp(y / Radio)) - Math.PI / 2) * 180 / Math.PI;
            return new MPoint(lon, lat);
        }
    }
}

namespace Mapsui.Providers
{
    public interface IProvider
    {
    }

    public class MemoryProvider : IProvider
    {
    }
}

namespace Mapsui.Layers
{
    public interface ILayer
    {
    }

    public class MemoryLayer : ILayer
    {
        public Providers.IProvider DataSource { get; set; }
    }

    /// <summary>A tile layer; tiles are not fetched here.</summary>
    public class TileLayer : ILayer
    {
    }
}

namespace Mapsui.Utilities
{
    public static class OpenStreetMap
    {
        public static Layers.ILayer CreateTileLayer() => new Layers.TileLayer();
    }
}

namespace Mapsui.Widgets
{
    public interface IWidget
    {
    }

    public enum HorizontalAlignment { Left, Center, Right }

    public enum VerticalAlignment { Top, Center, Bottom }

    public enum Alignment { Left, Center, Right }
}

namespace Mapsui.Widgets.ScaleBar
{
    public class ScaleBarWidget : IWidget
    {
        /// <summary>
        /// The map is ignored here, whereas Mapsui's scale bar reads it to measure the scale it
        /// shows.
        /// </summary>
        public ScaleBarWidget(Map map)
        {
        }

        public Alignment TextAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }
}

namespace Mapsui.Widgets.Zoom
{
    public class ZoomInOutWidget : IWidget
    {
        public float MarginX { get; set; }
        public float MarginY { get; set; }
    }
}

namespace Mapsui.Rendering.Skia
{
    public enum CalloutType { Single, Detail, Custom }
}

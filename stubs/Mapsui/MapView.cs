// Stand-in for Mapsui.UI.Forms: the map view with its viewport, navigator, pins and my-location
// layer; nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Mapsui.Projection;
using Mapsui.Rendering.Skia;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public enum PinType { Pin, Icon, Svg }

    public class Callout
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public CalloutType Type { get; set; }
        public Point Anchor { get; set; }
        public bool IsVisible { get; set; }
    }

    public class Pin
    {
        internal MapView Vista;

        public PinType Type { get; set; }
        public string Label { get; set; }
        public Position Position { get; set; }
        public byte[] Icon { get; set; }
        public string Address { get; set; }
        public float Scale { get; set; } = 1;
        public Point Anchor { get; set; }
        public Callout Callout { get; } = new Callout();

        public void ShowCallout()
        {
            if (Vista?.UniqueCallout == true)
                foreach (var otro in Vista.Pins)
                    otro.Callout.IsVisible = false;
            Callout.IsVisible = true;
        }

        public void HideCallout() => Callout.IsVisible = false;
    }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin, Position point, int numOfTaps)
        {
            Pin = pin;
            Point = point;
            NumOfTaps = numOfTaps;
        }

        public Pin Pin { get; }
        public Position Point { get; }
        public int NumOfTaps { get; }
        public bool Handled { get; set; }
    }

    /// <summary>What the map shows: centre and resolution, and the box that a phone-sized view covers.</summary>
    public class Viewport
    {
        /// <summary>Size in pixels of the view on a phone.</summary>
        public const double Ancho = 400, Alto = 700;

        public event PropertyChangedEventHandler ViewportChanged;

        public MPoint Center { get; private set; } = new MPoint(0, 0);
        public double Resolution { get; private set; } = Map.NivelesZoom[0];

        /// <summary>
        /// The box is fixed to a phone's size here, whereas Mapsui's viewport uses the width and
        /// height the view actually has.
        /// </summary>
        public MRect Extent => new MRect(Center.X - Ancho / 2 * Resolution, Center.Y - Alto / 2 * Resolution,
                                         Center.X + Ancho / 2 * Resolution, Center.Y + Alto / 2 * Resolution);

        internal void Set(MPoint center, double resolution)
        {
            Center = center;
            Resolution = resolution;
            ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Center)));
        }
    }

    public class Navigator
    {
        private readonly Viewport _viewport;

        internal Navigator(Viewport viewport) => _viewport = viewport;

        public void NavigateTo(MPoint center, double resolution) => _viewport.Set(center, resolution);

        /// <summary>Centres the box and takes the resolution at which it fits the view.</summary>
        public void NavigateTo(MRect extent) =>
            _viewport.Set(extent.Centroid, Math.Max((extent.MaxX - extent.MinX) / Viewport.Ancho, (extent.MaxY - extent.MinY) / Viewport.Alto));
    }

    public class MyLocationLayer
    {
        public Position MyLocation { get; private set; }
        public bool IsMoving { get; private set; }

        /// <summary>
        /// Here animated is ignored and IsMoving stays false, whereas Mapsui can move the location
        /// marker smoothly.
        /// </summary>
        public void UpdateMyLocation(Position newLocation, bool animated = true)
        {
            MyLocation = newLocation;
        }
    }

    public class MapView : View
    {
        public MapView()
        {
            Navigator = new Navigator(Viewport);
            Pins.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Pin pin in e.NewItems)
                        pin.Vista = this;
            };
        }

        public Map Map { get; set; }
        public Viewport Viewport { get; } = new Viewport();
        public Navigator Navigator { get; }
        public MyLocationLayer MyLocationLayer { get; } = new MyLocationLayer();
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public bool UniqueCallout { get; set; }
        public bool MyLocationEnabled { get; set; }
        public bool IsMyLocationButtonVisible { get; set; }

        public event EventHandler<PinClickedEventArgs> PinClicked;

        /// <summary>A tap on a pin, as the user makes it.</summary>
        public void SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin, pin.Position, 1);
            PinClicked?.Invoke(this, args);
            if (!args.Handled)
                pin.ShowCallout();
        }
    }
}

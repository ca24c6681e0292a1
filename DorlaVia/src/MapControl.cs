/*
 * Lets the user pick named locations on a Bing map by centring the view, typing a name and a
 * radius, and pressing Select. Each pick is drawn by DisplayPoint as one map layer holding an
 * icon, a label and a circle polygon, and is also recorded in SelectedLocation. Removal and
 * clearing keep the map children and SelectedLocation in step, then raise SelectedLocationChanged.
 * Input problems go to GetLastErrorCallBack instead of exceptions. The public Display and Set
 * methods draw points without recording them in SelectedLocation.
 */
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Globalization;
using DorlaVia.Source;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for MapControl.xaml
    /// </summary>
    public partial class MapControl : UserControl
    {
        /// <summary>
        /// Holds the layer from the last DisplayLocation call, so the next call can remove it and
        /// at most one such marker stays on the map.
        /// </summary>
        private MapLayer PreLocation;

        /// <summary>
        /// Receives the validation messages from btnSelect_Click; it is invoked with ?. so nothing
        /// happens when no handler is set.
        /// </summary>
        public delegate void LastErrorCallBack(string msg);
        public LastErrorCallBack GetLastErrorCallBack;

        public MapControl()
        {
            // Forces en-US on the creating thread, so numbers on that thread format and parse with
            // a period as the decimal separator whatever the system settings are.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            InitializeComponent();

            // Starts centred on fixed coordinates at zoom level 5, which is wide enough to show a
            // whole region.
            mapBing.SetView(new Microsoft.Maps.MapControl.WPF.Location(32.4279, 53.6880), 5);
        }

        /// <summary>
        /// Raised with null event args after a select, remove-last or clear-all; on a select the
        /// sender is the picked Location rather than a control.
        /// </summary>
        public event SelectionChangedEventHandler SelectedLocationChanged;
        public event SelectionChangedEventHandler RegisterRequest;

        /// <summary>
        /// Shows or hides the bottom panel that holds the radius box, the name box and the buttons.
        /// </summary>
        public System.Windows.Visibility DisplaySelectionSection
        {
            get { return griSelection.Visibility; }
            set { griSelection.Visibility = value; }
        }

        /// <summary>
        /// Filled only by btnSelect_Click, in the same order the points are drawn, so the last
        /// entry belongs to the last drawn pick.
        /// </summary>
        public List<MapLocation> SelectedLocation = new List<MapLocation>();


        /// <summary>
        /// Clears the map and the list without raising SelectedLocationChanged.
        /// </summary>
        public void ClearAllLocations()
        {
            mapBing.Children.Clear();
            SelectedLocation.Clear();
        }

        /// <summary>
        /// Builds one layer for the point: the icon is centred on it and the label's bottom edge
        /// sits on it, so the text appears above the icon's centre. Radius is in metres and sizes
        /// the circle polygon.
        /// </summary>
        public void DisplayPoint(double latitude, double longitude, int radius, string name)
        {
            Location loc = new Location(latitude, longitude);

            TextBox text = new TextBox();
            text.Text = name;

            text.BorderThickness = new Thickness(0);
            text.Background = Brushes.Transparent;
            text.Foreground = Brushes.YellowGreen;

            Image img = new Image();

            img.Width = 40;
            img.Height = 40;
            img.Source = new BitmapImage(new System.Uri("../Images/locpoin.png", UriKind.Relative));

            MapLayer layer1 = new MapLayer();
            layer1.AddChild(img, loc, PositionOrigin.Center);
            layer1.AddChild(text, loc, PositionOrigin.BottomCenter);

            LocationCollection locations = this.CreateCirclePoints(loc, radius);

            MapPolygon polygon = new MapPolygon()
            {
                StrokeThickness = 2,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 110, 187)),
                Locations = locations
            };

            // The layer goes onto the map first and the polygon is added inside it, so each call
            // adds exactly one child to mapBing.
            mapBing.Children.Add(layer1);
            layer1.Children.Add(polygon);
        }

        /// <summary>
        /// Replaces everything with a single point at zoom 18; the point is drawn but not added to
        /// SelectedLocation.
        /// </summary>
        public void DisplayPointWithChangeView(double latitude, double longitude, int radius, string name)
        {
            mapBing.Children.Clear();
            SelectedLocation.Clear();
            mapBing.SetView(new Microsoft.Maps.MapControl.WPF.Location(latitude, longitude), 18);
            this.DisplayPoint(latitude, longitude, radius, name);
        }

        /// <summary>
        /// Redraws the map from the given list; an empty list just leaves the map cleared.
        /// SelectedLocation stays empty afterwards.
        /// </summary>
        public void SetLocations(List<MapLocation> llst)
        {
            mapBing.Children.Clear();
            SelectedLocation.Clear();
            foreach (MapLocation item in llst)
            {
                this.DisplayPoint(item.Latitude, item.Longitude, item.Radius, item.Name);
            }
        }

        public void DisplayLocation(double latitude, double longitude)
        {
            if (PreLocation != null) { mapBing.Children.Remove(PreLocation); }

            Location loc = new Location(latitude, longitude);

            Image img = new Image();

            img.Width = 50;
            img.Height = 50;
            img.Source = new BitmapImage(new System.Uri("../Images/location.png", UriKind.Relative));

            MapLayer layer1 = new MapLayer();
            layer1.AddChild(img, loc, PositionOrigin.Center);

            mapBing.Children.Add(layer1);

            PreLocation = layer1;
        }

        #region Events
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Name is checked before radius; the first failure is reported and the method returns
            // with nothing drawn or recorded.
            if (string.IsNullOrEmpty(tbxName.Text))
            {
               GetLastErrorCallBack?.Invoke("لطفا نام موقعیت مورد نظر خود را وارد نمایید.");

                return;
            }
            if (tbxRadius.Number < 10)
            {
                GetLastErrorCallBack?.Invoke("شعاع مورد نظر نباید کمتر از 10 متر باشد.");

                return;
            }

            Location loc = new Location();
            // borCenter is a zero-size border centred over the map, so its origin in borMain
            // coordinates is the viewport centre; converting that point gives the location under
            // the centre of the view.
            mapBing.TryViewportPointToLocation(borCenter.TransformToAncestor(borMain).Transform(new System.Windows.Point(0, 0)), out loc);

            this.DisplayPoint(loc.Latitude, loc.Longitude, tbxRadius.Number, tbxName.Text);

            // Recorded after drawing, so list order matches draw order.
            SelectedLocation.Add(new MapLocation(tbxName.Text, tbxRadius.Number, loc.Latitude, loc.Longitude));

            if (SelectedLocationChanged != null) { SelectedLocationChanged(loc, null); }
        }

        /// <summary>
        /// 57.29577951308232 is 180/π.
        /// </summary>
        private double ToDegrees(double radians)
        {
            return radians * 57.29577951308232;
        }
        private double ToRadian(double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        /// <summary>
        /// Haversine great-circle distance in kilometres. Example: points at (0,0) and (1,0) give
        /// dLat≈0.017453 rad, a≈7.615e-5, c≈0.017453, result ≈111.19 km.
        /// </summary>
        private double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            int r = 6371;// Earth's radius

            double dLat = ToRadian(lat2 - lat1);
            double dLon = ToRadian(lon2 - lon1);
            lat1 = ToRadian(lat1);
            lat2 = ToRadian(lat2);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return r * c;
        }

        /// <summary>
        /// Traces a circle with the destination-point formula. The angular distance is
        /// radius/6371000 radians, and bearings run from 0 to 360 inclusive, giving 361 points; the
        /// first and last coincide, which closes the ring. Example: radius 10 gives ≈1.5696e-6 rad,
        /// so the bearing-0 point lies ≈0.00008993° north of the centre at the same longitude.
        /// </summary>
        private LocationCollection CreateCirclePoints(Location center, double radius)
        {
            double angularDistance = radius / 6371000;

            double radlat = ToRadian(center.Latitude);
            double radlon = ToRadian(center.Longitude);

            LocationCollection points = new LocationCollection();

            for (int i = 0; i <= 360; i++)
            {
                double radial = ToRadian(i);

                double latitude = Math.Asin((Math.Sin(radlat) * Math.Cos(angularDistance)) + (Math.Cos(radlat) * Math.Sin(angularDistance) * Math.Cos(radial)));

                double longitude = radlon + Math.Atan2(Math.Sin(radial) * Math.Sin(angularDistance) * Math.Cos(radlat),
                                    Math.Cos(angularDistance) - Math.Sin(radlat) * Math.Sin(latitude));

                points.Add(new Location { Latitude = ToDegrees(latitude), Longitude = ToDegrees(longitude) });
            }

            return points;
        }

        /// <summary>
        /// When the last child is a picked point's layer, it removes that layer and the last
        /// SelectedLocation entry, then raises the change event. When it is the DisplayLocation
        /// marker, it removes only that child, leaving the list untouched and raising no event.
        /// </summary>
        private void btnRemoveLast_Click(object sender, RoutedEventArgs e)
        {
            if (mapBing.Children.Count > 0)
            {
                int last = mapBing.Children.Count - 1;

                if (mapBing.Children[last] != PreLocation)
                {
                    mapBing.Children.RemoveAt(last);

                    if (SelectedLocation != null && SelectedLocation.Count > 0)
                    {
                        SelectedLocation.Remove(SelectedLocation.LastOrDefault());

                        if (SelectedLocationChanged != null) { SelectedLocationChanged(sender, null); }
                    }
                }
                else
                {
                    mapBing.Children.RemoveAt(last);
                }
            }
        }

        /// <summary>
        /// Any exception during clearing is swallowed, so the button handlers never see a failure.
        /// </summary>
        private void ClearAllPoints()
        {
            try
            {
                mapBing.Children.Clear();
                SelectedLocation.Clear();

                if (SelectedLocationChanged != null) { SelectedLocationChanged(this, null); }
            }
            catch (Exception) { }
        }

        private void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            this.ClearAllPoints();
        }

        /// <summary>
        /// RegisterRequest handlers run before the clear, so they can still read SelectedLocation;
        /// after they return, the map and the list are emptied and SelectedLocationChanged is
        /// raised.
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            if (RegisterRequest != null) { RegisterRequest(sender, null); }
           
            this.ClearAllPoints();
        }
        #endregion

    }
}

// Stand-in for the maker's Sri.Xamarin library: the GeoLocation control (the device position and a map of it).
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    /// <summary>
    /// Its button takes the device position through Xamarin.Essentials Geolocation into
    /// Coordinates; MapUrl, when set, is shown in a web view.
    /// </summary>
    public class GeoLocation : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = Prop.Create<GeoLocation, string>(nameof(HeaderText));
        public static readonly BindableProperty MapUrlProperty = Prop.Create<GeoLocation, string>(nameof(MapUrl), changed: (x, v) => x.ShowMap(v));
        public static readonly BindableProperty CoordinatesProperty = Prop.Create<GeoLocation, Location>(nameof(Coordinates), mode: BindingMode.TwoWay, changed: (x, v) => x.ShowCoordinates(v));

        readonly Label _Coordinates = new Label();
        readonly WebView _Map = new WebView { HeightRequest = 300, IsVisible = false };

        public GeoLocation()
        {
            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new Label().Bind(Label.TextProperty, this, nameof(HeaderText)),
                    _Coordinates,
                    new Button { Text = "Get Location", Command = new Command(TakeLocation) },
                    _Map
                }
            };
        }

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public string MapUrl { get => (string)GetValue(MapUrlProperty); set => SetValue(MapUrlProperty, value); }
        public Location Coordinates { get => (Location)GetValue(CoordinatesProperty); set => SetValue(CoordinatesProperty, value); }

        async void TakeLocation()
        {
            var position = await global::Xamarin.Essentials.Geolocation.GetLocationAsync();
            if (position != null) Coordinates = new Location { Latitude = position.Latitude, Longitude = position.Longitude };
        }

        void ShowCoordinates(Location value) => _Coordinates.Text = value == null ? string.Empty : $"{value.Latitude}, {value.Longitude}";

        void ShowMap(string url)
        {
            _Map.IsVisible = !string.IsNullOrWhiteSpace(url);
            if (_Map.IsVisible) _Map.Source = url;
        }
    }
}

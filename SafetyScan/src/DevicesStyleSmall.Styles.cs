/*
 * Fills a Xamarin.Forms resource dictionary with colors, a font, button, label, entry and layout
 * styles, a hex-to-color converter, and a header view whose logo grid's right column width depends
 * on the platform.
 */
using Sri.Xamarin.Converters;
using Xamarin.Forms;

namespace SafetyScan
{
	public partial class DevicesStyleSmall : ResourceDictionary
	{
		/// <summary>
		/// Builds every style in code; styles later in InitializeComponent read earlier keys via
		/// this[...], so keys must be added before they are looked up.
		/// </summary>
        private void InitializeComponent()
        {
            Add("Primary", Color.FromHex("#0A9C4A"));
            Add("EntryDefaultColor", Color.FromHex("#000000"));
            Add("PrimaryFont", ((Font)new FontTypeConverter().ConvertFromInvariantString("Arial")).FontFamily);

            Add("Btn_Green_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(240d, 420d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = RadiusByIdiom(20, 40) },
                    new Setter { Property = Button.FontSizeProperty, Value = SizeByIdiom(16d, 24d) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] }
                }
            });

            Add("Btn_Red_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(240d, 420d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = RadiusByIdiom(20, 40) },
                    new Setter { Property = Button.FontSizeProperty, Value = SizeByIdiom(16d, 24d) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red }
                }
            });

            Add("Btn_Green_Small_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(120d, 240d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = RadiusByIdiom(20, 40) },
                    new Setter { Property = Button.FontSizeProperty, Value = SizeByIdiom(16d, 24d) },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] }
                }
            });

            Add("Btn_White_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(240d, 420d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = RadiusByIdiom(20, 40) },
                    new Setter { Property = Button.FontSizeProperty, Value = SizeByIdiom(16d, 24d) },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            Add("Btn_Yellow_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(240d, 420d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = RadiusByIdiom(20, 40) },
                    new Setter { Property = Button.FontSizeProperty, Value = SizeByIdiom(16d, 24d) },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Yellow }
                }
            });

            Add("Btn_White_Small_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(120d, 240d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = RadiusByIdiom(20, 40) },
                    new Setter { Property = Button.FontSizeProperty, Value = SizeByIdiom(16d, 24d) },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            Add("Label_White_Center", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = SizeByIdiom(18d, 25d) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] }
                }
            });

            Add("Standard_Entry", new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(310d, 420d) },
                    new Setter { Property = Entry.FontSizeProperty, Value = SizeByIdiom(18d, 25d) },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("Search_Entry", new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(50d, 80d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(280d, 390d) },
                    new Setter { Property = Entry.FontSizeProperty, Value = SizeByIdiom(18d, 25d) },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("Standard_Label", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = SizeByIdiom(310d, 420d) },
                    new Setter { Property = Label.FontSizeProperty, Value = SizeByIdiom(18d, 25d) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start }
                }
            });

            Add("Label_Link", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = SizeByIdiom(18d, 25d) }
                }
            });

            Add("ListViewHeaderGridStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#C5C1C6") },
                    new Setter { Property = Grid.RowSpacingProperty, Value = 0d }
                }
            });

            Add("ListViewHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            Add("ListViewRowLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            Add("ListViewRowFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("LargeInfoLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            Add("MediumInfoLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                }
            });

            Add("GreenActivityIndicatorStyle", new Style(typeof(ActivityIndicator))
            {
                Setters =
                {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = ActivityIndicator.ColorProperty, Value = this["Primary"] }
                }
            });

            Add("hexToColor", new HexStringToColorConverter());

            Add("QuestionStatusFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 15f },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 3, 3, 0) }
                }
            });

            Add("ControlHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = SizeByIdiom(18d, 25d) },
                    new Setter { Property = Label.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                }
            });

            Add("NameLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            Add("ValueLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                }
            });

            Add("ListHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });

            Add("HeaderImage", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = SizeByIdiom(55d, 62d) }
                }
            });

            Add("HeaderStackLayout", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#4a4a4a") },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d }
                }
            });

            var logo = new Image
            {
                Source = ImageSource.FromFile("safety_reports_logo.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)this["HeaderImage"]
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 0, 10) : new Thickness(0, 0, 0, 0),
                Style = (Style)this["HeaderStackLayout"]
            };
            headerStack.Children.Add(logo);
            Grid.SetRow(headerStack, 0);
            Grid.SetColumn(headerStack, 1);

            GridLength edgeWidth;
            if (Device.RuntimePlatform == Device.iOS)
                edgeWidth = new GridLength(20);
            else if (Device.RuntimePlatform == Device.Android)
                edgeWidth = new GridLength(10);
            else
                edgeWidth = GridLength.Star;

            var headerGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = edgeWidth }
                }
            };
            headerGrid.Children.Add(headerStack);

            Add("HeaderTitleViewGrid", new ContentView { Content = headerGrid });
        }

        /// <summary>
        /// Phone and tablet sizes, e.g. (50, 80) gives 50 on phones and 80 on tablets.
        /// </summary>
        private static OnIdiom<double> SizeByIdiom(double phone, double tablet)
        {
            return new OnIdiom<double> { Phone = phone, Tablet = tablet };
        }

        /// <summary>
        /// Integer twin of SizeByIdiom, because Button.CornerRadius takes an int rather than a
        /// double.
        /// </summary>
        private static OnIdiom<int> RadiusByIdiom(int phone, int tablet)
        {
            return new OnIdiom<int> { Phone = phone, Tablet = tablet };
        }
    }
}

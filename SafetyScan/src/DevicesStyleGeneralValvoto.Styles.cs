/*
 * Fills this resource dictionary with shared colors, a font, control styles, a converter and a
 * header view.
 */
using Xamarin.Forms;

namespace SafetyScan
{
	public partial class DevicesStyleGeneralValvoto : global::Xamarin.Forms.ResourceDictionary
	{
		
		/// <summary>
		/// Base keys must be added before later styles read them through this[...].
		/// </summary>
		private void InitializeComponent()
		{
            var primary = Color.FromRgba(76, 132, 252, 255);
            var entryDefaultColor = Color.FromRgba(32, 51, 60, 255);
            var primaryFont = ((Font)(new FontTypeConverter().ConvertFromInvariantString("Arial"))).FontFamily;
            this.Add("Primary", primary);
            this.Add("EntryDefaultColor", entryDefaultColor);
            this.Add("PrimaryFont", primaryFont);

            var btnGreenSubmit = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] },
                }
            };
            this.Add("Btn_Green_Submit", btnGreenSubmit);

            var btnRedSubmit = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red },
                }
            };
            this.Add("Btn_Red_Submit", btnRedSubmit);

            var btnGreenSmallSubmit = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] },
                }
            };
            this.Add("Btn_Green_Small_Submit", btnGreenSmallSubmit);

            var btnWhiteSubmit = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                }
            };
            this.Add("Btn_White_Submit", btnWhiteSubmit);

            var btnYellowSubmit = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Yellow },
                }
            };
            this.Add("Btn_Yellow_Submit", btnYellowSubmit);

            var btnWhiteSmallSubmit = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                }
            };
            this.Add("Btn_White_Small_Submit", btnWhiteSmallSubmit);

            var labelWhiteCenter = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                }
            };
            this.Add("Label_White_Center", labelWhiteCenter);

            var standardEntry = new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                }
            };
            this.Add("Standard_Entry", standardEntry);

            var searchEntry = new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 220, Tablet = 400 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                }
            };
            this.Add("Search_Entry", searchEntry);

            var standardLabel = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                }
            };
            this.Add("Standard_Label", standardLabel);

            var labelLink = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                }
            };
            this.Add("Label_Link", labelLink);

            var listViewHeaderGridStyle = new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Color(0, 0, 0, 1) },
                    new Setter { Property = Grid.RowSpacingProperty, Value = 0d },
                }
            };
            this.Add("ListViewHeaderGridStyle", listViewHeaderGridStyle);

            var listViewHeaderLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                }
            };
            this.Add("ListViewHeaderLabelStyle", listViewHeaderLabelStyle);

            var listViewRowLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                }
            };
            this.Add("ListViewRowLabelStyle", listViewRowLabelStyle);

            var listViewRowFrameStyle = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                }
            };
            this.Add("ListViewRowFrameStyle", listViewRowFrameStyle);

            var largeInfoLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            };
            this.Add("LargeInfoLabelStyle", largeInfoLabelStyle);

            var mediumInfoLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                }
            };
            this.Add("MediumInfoLabelStyle", mediumInfoLabelStyle);

            var greenActivityIndicatorStyle = new Style(typeof(ActivityIndicator))
            {
                Setters =
                {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = ActivityIndicator.ColorProperty, Value = this["Primary"] },
                }
            };
            this.Add("GreenActivityIndicatorStyle", greenActivityIndicatorStyle);

            var hexToColor = new global::Sri.Xamarin.Converters.HexStringToColorConverter { };
            this.Add("hexToColor", hexToColor);

            var questionStatusFrameStyle = new Style(typeof(Frame))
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
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 3, 3, 0) },
                }
            };
            this.Add("QuestionStatusFrameStyle", questionStatusFrameStyle);

            var controlHeaderLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                }
            };
            this.Add("ControlHeaderLabelStyle", controlHeaderLabelStyle);

            var nameLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            };
            this.Add("NameLabelStyle", nameLabelStyle);

            var valueLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                }
            };
            this.Add("ValueLabelStyle", valueLabelStyle);

            var listHeaderLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                }
            };
            this.Add("ListHeaderLabelStyle", listHeaderLabelStyle);

            var headerImage = new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 55, Tablet = 62 } },
                }
            };
            this.Add("HeaderImage", headerImage);

            var headerStackLayout = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Color(0.125490203499794, 0.20000000298023224, 0.23529411852359772, 1) },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                }
            };
            this.Add("HeaderStackLayout", headerStackLayout);

            var logoImage = new Image
            {
                Source = ImageSource.FromFile("valvoto_safety_scan_app_Old.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)this["HeaderImage"],
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 0, 0, 10)
                    : new Thickness(0, 0, 0, 0),
                Style = (Style)this["HeaderStackLayout"],
                Children = { logoImage },
            };
            Grid.SetRow(headerStack, 0);
            Grid.SetColumn(headerStack, 1);

            var headerGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition
                    {
                        Width = Device.RuntimePlatform == Device.iOS
                            ? new GridLength(20)
                            : Device.RuntimePlatform == Device.Android
                                ? new GridLength(10)
                                : GridLength.Star
                    },
                },
                Children = { headerStack },
            };

            var headerTitleViewGrid = new ContentView
            {
                Content = headerGrid,
            };

            this.Add("HeaderTitleViewGrid", headerTitleViewGrid);
        }
	}
}

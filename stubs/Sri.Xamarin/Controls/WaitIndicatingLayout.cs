// Stand-in for the maker's Sri.Xamarin library: the WaitIndicatingLayout (an AbsoluteLayout that covers its content with a busy indicator).
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class WaitIndicatingLayout : AbsoluteLayout
    {
        public static readonly BindableProperty IsBusyProperty = Prop.Create<WaitIndicatingLayout, bool>(nameof(IsBusy), changed: (x, v) => x.RaiseChild(x._Overlay));
        public static readonly BindableProperty ActivityIndicatorColorProperty = Prop.Create<WaitIndicatingLayout, Color>(nameof(ActivityIndicatorColor), Color.Default);
        public static readonly BindableProperty MessageColorProperty = Prop.Create<WaitIndicatingLayout, Color>(nameof(MessageColor), Color.Default);

        readonly StackLayout _Overlay;

        public WaitIndicatingLayout()
        {
            _Overlay = new StackLayout
            {
                BackgroundColor = Color.FromRgba(255, 255, 255, 180),
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new ActivityIndicator { VerticalOptions = LayoutOptions.CenterAndExpand }
                        .Bind(ActivityIndicator.IsRunningProperty, this, nameof(IsBusy))
                        .Bind(ActivityIndicator.ColorProperty, this, nameof(ActivityIndicatorColor)),
                    new Label { Text = "Please wait...", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.StartAndExpand }
                        .Bind(Label.TextColorProperty, this, nameof(MessageColor))
                }
            }.Bind(IsVisibleProperty, this, nameof(IsBusy));
            SetLayoutBounds(_Overlay, new Rectangle(0, 0, 1, 1));
            SetLayoutFlags(_Overlay, AbsoluteLayoutFlags.All);
            Children.Add(_Overlay);
        }

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Color ActivityIndicatorColor { get => (Color)GetValue(ActivityIndicatorColorProperty); set => SetValue(ActivityIndicatorColorProperty, value); }
        public Color MessageColor { get => (Color)GetValue(MessageColorProperty); set => SetValue(MessageColorProperty, value); }
    }
}

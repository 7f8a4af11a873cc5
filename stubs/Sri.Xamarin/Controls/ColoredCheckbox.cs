// Stand-in for the maker's Sri.Xamarin library: the ColoredCheckbox control (a CheckBox in the colour of CheckedColor, with a label).
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class ColoredCheckbox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = Prop.Create<ColoredCheckbox, bool>(nameof(IsChecked), mode: BindingMode.TwoWay);
        public static readonly BindableProperty CheckedColorProperty = Prop.Create<ColoredCheckbox, CheckboxColor>(nameof(CheckedColor), changed: (x, v) => x._Box.Color = ToColor(v));
        public static readonly BindableProperty IsReadOnlyProperty = Prop.Create<ColoredCheckbox, bool>(nameof(IsReadOnly), changed: (x, v) => x._Box.IsEnabled = !v);
        public static readonly BindableProperty LabelProperty = Prop.Create<ColoredCheckbox, string>(nameof(Label));

        readonly CheckBox _Box = new CheckBox();

        public ColoredCheckbox()
        {
            _Box.Bind(CheckBox.IsCheckedProperty, this, nameof(IsChecked), BindingMode.TwoWay);
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _Box, new global::Xamarin.Forms.Label { VerticalOptions = LayoutOptions.Center }.Bind(global::Xamarin.Forms.Label.TextProperty, this, nameof(Label)) }
            };
        }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public CheckboxColor CheckedColor { get => (CheckboxColor)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

        static Color ToColor(CheckboxColor color)
        {
            switch (color)
            {
                case CheckboxColor.Green: return Color.Green;
                case CheckboxColor.Red: return Color.Red;
                case CheckboxColor.Gray:
                case CheckboxColor.Unchecked: return Color.Gray;
                case CheckboxColor.Yellow: return Color.Gold;
                default: return Color.Default;
            }
        }
    }
}

// Stand-in for the maker's Sri.Xamarin library: the RadioButtonList control (one RadioButton per RadioButtonListItem in a FlexLayout).
using System.Collections;
using System.Linq;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class RadioButtonList : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Prop.Create<RadioButtonList, IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty SelectedItemProperty = Prop.Create<RadioButtonList, object>(nameof(SelectedItem), mode: BindingMode.TwoWay, changed: (x, v) => x.ShowSelection());
        public static readonly BindableProperty ItemLayoutDirectionProperty = Prop.Create<RadioButtonList, FlexDirection>(nameof(ItemLayoutDirection), FlexDirection.Column);
        public static readonly BindableProperty ItemLayoutModeProperty = Prop.Create<RadioButtonList, FlexWrap>(nameof(ItemLayoutMode), FlexWrap.NoWrap);

        readonly FlexLayout _Panel = new FlexLayout();

        public RadioButtonList()
        {
            _Panel.Bind(FlexLayout.DirectionProperty, this, nameof(ItemLayoutDirection))
                .Bind(FlexLayout.WrapProperty, this, nameof(ItemLayoutMode))
                .Bind(BindableLayout.ItemsSourceProperty, this, nameof(ItemsSource));
            BindableLayout.SetItemTemplate(_Panel, new DataTemplate(() =>
            {
                var button = new RadioButton { Margin = new Thickness(5, 0) };
                button.BindingContextChanged += (s, e) =>
                {
                    var item = button.BindingContext as RadioButtonListItem;
                    button.Content = item?.Label;
                    button.TextColor = item?.Color == RadioButtonColor.Green ? Color.Green : Color.Blue;
                    button.IsChecked = item != null && item == SelectedItem;
                };
                button.CheckedChanged += (s, e) => { if (e.Value) SelectedItem = button.BindingContext; };
                return button;
            }));
            Content = _Panel;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public FlexDirection ItemLayoutDirection { get => (FlexDirection)GetValue(ItemLayoutDirectionProperty); set => SetValue(ItemLayoutDirectionProperty, value); }
        public FlexWrap ItemLayoutMode { get => (FlexWrap)GetValue(ItemLayoutModeProperty); set => SetValue(ItemLayoutModeProperty, value); }

        void ShowSelection()
        {
            foreach (var button in _Panel.Children.OfType<RadioButton>())
            {
                button.IsChecked = button.BindingContext != null && button.BindingContext == SelectedItem;
            }
        }
    }
}

// Stand-in for the maker's Sri.Xamarin library: the DropDownList control (header label over a Picker of DropDownListItem).
using System.Collections;
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class DropDownList : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = Prop.Create<DropDownList, string>(nameof(HeaderText));
        public static readonly BindableProperty ItemsSourceProperty = Prop.Create<DropDownList, IList>(nameof(ItemsSource));
        public static readonly BindableProperty SelectedItemProperty = Prop.Create<DropDownList, object>(nameof(SelectedItem), mode: BindingMode.TwoWay);

        public DropDownList()
        {
            var picker = new Picker { ItemDisplayBinding = new Binding(nameof(DropDownListItem.Text)) }
                .Bind(Picker.TitleProperty, this, nameof(HeaderText))
                .Bind(Picker.ItemsSourceProperty, this, nameof(ItemsSource))
                .Bind(Picker.SelectedItemProperty, this, nameof(SelectedItem), BindingMode.TwoWay);
            Content = new StackLayout
            {
                Spacing = 0,
                Children = { new Label().Bind(Label.TextProperty, this, nameof(HeaderText)), picker }
            };
        }

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    }
}

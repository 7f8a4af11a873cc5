// Stand-in for the maker's Sri.Xamarin library: the DatePicker control (header label over a date picker, and a time picker with IncludeTime).
using System;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    /// <summary>
    /// Date is null until the user picks a date; the pickers then show today.
    /// </summary>
    public class DatePicker : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = Prop.Create<DatePicker, string>(nameof(HeaderText));
        public static readonly BindableProperty DateProperty = Prop.Create<DatePicker, DateTime?>(nameof(Date), mode: BindingMode.TwoWay, changed: (x, v) => x.ShowDate(v));
        public static readonly BindableProperty IncludeTimeProperty = Prop.Create<DatePicker, bool>(nameof(IncludeTime));

        readonly global::Xamarin.Forms.DatePicker _Date = new global::Xamarin.Forms.DatePicker();
        readonly TimePicker _Time = new TimePicker();
        bool _Showing;

        public DatePicker()
        {
            _Time.Bind(IsVisibleProperty, this, nameof(IncludeTime));
            _Date.DateSelected += (s, e) => TakeDate();
            _Time.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(TimePicker.Time)) TakeDate(); };
            Content = new StackLayout
            {
                Spacing = 0,
                Children = { new Label().Bind(Label.TextProperty, this, nameof(HeaderText)), _Date, _Time }
            };
        }

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public DateTime? Date { get => (DateTime?)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public bool IncludeTime { get => (bool)GetValue(IncludeTimeProperty); set => SetValue(IncludeTimeProperty, value); }

        void ShowDate(DateTime? value)
        {
            _Showing = true;
            _Date.Date = (value ?? DateTime.Today).Date;
            _Time.Time = value?.TimeOfDay ?? TimeSpan.Zero;
            _Showing = false;
        }

        void TakeDate()
        {
            if (!_Showing) Date = _Date.Date + (IncludeTime ? _Time.Time : TimeSpan.Zero);
        }
    }
}

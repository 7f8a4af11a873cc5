// Stand-in for the maker's Sri.Xamarin library: the TextBox control (header label over an Entry, or an Editor when multiline).
using System.Windows.Input;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class TextBox : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = Prop.Create<TextBox, string>(nameof(HeaderText));
        /// <summary>
        /// Shown inside the empty box, as its placeholder.
        /// </summary>
        public static readonly BindableProperty HeaderDisplayProperty = Prop.Create<TextBox, string>(nameof(HeaderDisplay));
        public static readonly BindableProperty TextProperty = Prop.Create<TextBox, string>(nameof(Text), mode: BindingMode.TwoWay);
        public static readonly BindableProperty IsMultilineProperty = Prop.Create<TextBox, bool>(nameof(IsMultiline), changed: (x, v) => x.BuildInput());
        public static readonly BindableProperty MaxLengthProperty = Prop.Create<TextBox, int>(nameof(MaxLength), int.MaxValue);
        public static readonly BindableProperty KeyboardLayoutProperty = Prop.Create<TextBox, Keyboard>(nameof(KeyboardLayout), Keyboard.Default);
        public static readonly BindableProperty ReturnTypeProperty = Prop.Create<TextBox, ReturnType>(nameof(ReturnType), ReturnType.Default);
        public static readonly BindableProperty ReturnCommandProperty = Prop.Create<TextBox, ICommand>(nameof(ReturnCommand));
        public static readonly BindableProperty IsSpellCheckEnabledProperty = Prop.Create<TextBox, bool>(nameof(IsSpellCheckEnabled), true);
        public static readonly BindableProperty IsTextPredictionEnabledProperty = Prop.Create<TextBox, bool>(nameof(IsTextPredictionEnabled), true);

        readonly StackLayout _Layout = new StackLayout { Spacing = 0 };

        public TextBox()
        {
            _Layout.Children.Add(new Label().Bind(Label.TextProperty, this, nameof(HeaderText)));
            BuildInput();
            Content = _Layout;
        }

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public string HeaderDisplay { get => (string)GetValue(HeaderDisplayProperty); set => SetValue(HeaderDisplayProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsMultiline { get => (bool)GetValue(IsMultilineProperty); set => SetValue(IsMultilineProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public Keyboard KeyboardLayout { get => (Keyboard)GetValue(KeyboardLayoutProperty); set => SetValue(KeyboardLayoutProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }

        void BuildInput()
        {
            InputView input = IsMultiline
                ? new Editor { AutoSize = EditorAutoSizeOption.TextChanges }.Bind(Editor.IsTextPredictionEnabledProperty, this, nameof(IsTextPredictionEnabled))
                : (InputView)new Entry()
                    .Bind(Entry.IsTextPredictionEnabledProperty, this, nameof(IsTextPredictionEnabled))
                    .Bind(Entry.ReturnTypeProperty, this, nameof(ReturnType))
                    .Bind(Entry.ReturnCommandProperty, this, nameof(ReturnCommand));
            input.Bind(InputView.TextProperty, this, nameof(Text), BindingMode.TwoWay)
                .Bind(InputView.PlaceholderProperty, this, nameof(HeaderDisplay))
                .Bind(InputView.MaxLengthProperty, this, nameof(MaxLength))
                .Bind(InputView.KeyboardProperty, this, nameof(KeyboardLayout))
                .Bind(InputView.IsSpellCheckEnabledProperty, this, nameof(IsSpellCheckEnabled));
            if (_Layout.Children.Count > 1) _Layout.Children.RemoveAt(1);
            _Layout.Children.Add(input);
        }
    }
}

// Stand-in for the maker's Sri.Xamarin library: the safety documents page of the "docs" menu item.
using System;
using System.Collections.Generic;
using System.Linq;
using Sri.Xamarin.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sri.Xamarin.Pages
{
    /// <summary>
    /// Lists the documents of SafetyDocProvider each time the page appears; the search bar keeps
    /// the documents whose name contains its text, and tapping a document opens its URL.
    /// </summary>
    public class SafetyDocsPage : ContentPage
    {
        readonly SearchBar _Search = new SearchBar();
        readonly StackLayout _List = new StackLayout();
        List<SafetyDocItem> _Docs = new List<SafetyDocItem>();

        public SafetyDocsPage()
        {
            _Search.TextChanged += (s, e) => ShowDocs();
            BindableLayout.SetItemTemplate(_List, new DataTemplate(() =>
            {
                var button = new Button();
                button.SetBinding(Button.TextProperty, nameof(SafetyDocItem.DocName));
                button.Command = new Command(async () => await Launcher.OpenAsync(((SafetyDocItem)button.BindingContext).DocUrl));
                return button;
            }));
            Content = new StackLayout { Children = { _Search, new ScrollView { Content = _List } } };
        }

        public WebServiceSafetyDocItemProvider SafetyDocProvider { get; set; }

        public View ShellTitleView
        {
            get => Shell.GetTitleView(this);
            set => Shell.SetTitleView(this, value);
        }

        public string PlaceholderText
        {
            get => _Search.Placeholder;
            set => _Search.Placeholder = value;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (SafetyDocProvider == null) return;
            _Docs = await SafetyDocProvider.GetAll();
            ShowDocs();
        }

        void ShowDocs()
        {
            var text = _Search.Text ?? string.Empty;
            BindableLayout.SetItemsSource(_List, _Docs.Where(x => (x.DocName ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
        }
    }
}

// Stand-in for the maker's Sri.Xamarin library: the ContentControl (shows the template its selector picks for the BindingContext).
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class ContentControl : ContentView
    {
        public static readonly BindableProperty ContentTemplateSelectorProperty = Prop.Create<ContentControl, DataTemplateSelector>(nameof(ContentTemplateSelector), changed: (x, v) => x.ShowContent());

        public DataTemplateSelector ContentTemplateSelector { get => (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); set => SetValue(ContentTemplateSelectorProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ShowContent();
        }

        void ShowContent() => Content = ContentTemplateSelector?.SelectTemplate(BindingContext, this)?.CreateContent() as View;
    }
}

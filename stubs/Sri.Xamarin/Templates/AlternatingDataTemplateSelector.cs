// Stand-in for the maker's Sri.Xamarin library: the template selector for alternating rows.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Sri.Xamarin.Templates
{
    /// <summary>
    /// Gives EvenTemplate to the items at positions 0, 2, 4... of the container's bindable-layout
    /// ItemsSource and UnevenTemplate to the others.
    /// </summary>
    public class AlternatingDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EvenTemplate { get; set; }
        public DataTemplate UnevenTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var items = BindableLayout.GetItemsSource(container)?.Cast<object>().ToList();
            var index = items?.IndexOf(item) ?? 0;
            return index % 2 == 0 ? EvenTemplate : UnevenTemplate;
        }
    }
}

/*
 * Builds a one-way binding whose source is the shared LocalizationResourceManager and whose path
 * is its indexer, with Text as the key: Text "Save" gives the path "[Save]". It returns a binding
 * rather than a string, so SetCulture's change notice rewrites the text. StringFormat passes
 * through unchanged.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Helpers
{
    /// <summary>
    /// {helpers:Translate Key} binds to the key's text, so it follows a culture change.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        public string StringFormat { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding
            {
                Mode = BindingMode.OneWay,
                Path = $"[{Text}]",
                Source = LocalizationResourceManager.Instance,
                StringFormat = StringFormat
            };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

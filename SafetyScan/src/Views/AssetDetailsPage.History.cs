using Sri.Xamarin.Templates;
using Xamarin.Forms;

namespace SafetyScan.Views
{
    public partial class AssetDetailsPage
    {
        /// <summary>
        /// The even-row builder's parents: the page first, so its row tap reaches the page's view
        /// model.
        /// </summary>
        private sealed partial class EvenHistoryRow
        {
            internal object[] parentValues;
        }

        /// <summary>
        /// The uneven-row builder's parents; it finds the page by the name "this".
        /// </summary>
        private sealed partial class UnevenHistoryRow
        {
            internal object[] parentValues;
        }

        /// <summary>
        /// Gives the history list's selector its row builders: EvenHistoryRow and UnevenHistoryRow.
        /// </summary>
        void SetHistoryTemplates()
        {
            var selector = (AlternatingDataTemplateSelector)Resources["historyTemplateSelector"];
            selector.EvenTemplate = new DataTemplate(() => new EvenHistoryRow { parentValues = new object[] { this } }.LoadDataTemplate());
            selector.UnevenTemplate = new DataTemplate(() => new UnevenHistoryRow { parentValues = new object[] { this } }.LoadDataTemplate());
        }
    }
}

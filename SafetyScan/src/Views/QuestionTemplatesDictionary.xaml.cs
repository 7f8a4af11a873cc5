/*
 * A XAML-compiled resource dictionary that loads its markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionTemplatesDictionary : ResourceDictionary
    {
        public QuestionTemplatesDictionary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Built once by the static initializer, so every caller of this property gets the same
        /// dictionary.
        /// </summary>
        public static QuestionTemplatesDictionary SharedInstance { get; } = new QuestionTemplatesDictionary();
    }
}

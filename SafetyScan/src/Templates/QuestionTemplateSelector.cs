/*
 * Picks the view template for a question by looking up the string form of its QuestionTypeId in
 * the shared QuestionTemplatesDictionary. Items that are not a QuestionBase, or whose type has no
 * entry, get null.
 */
using SafetyScan.ViewModels.Questions;
using SafetyScan.Views;
using Xamarin.Forms;

namespace SafetyScan.Templates
{
    public class QuestionTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is QuestionBase question))
            {
                return null;
            }

            if (!QuestionTemplatesDictionary.SharedInstance.ContainsKey(question.QuestionTypeId.ToString()))
            {
                return null;
            }

            return (DataTemplate)QuestionTemplatesDictionary.SharedInstance[question.QuestionTypeId.ToString()];
        }
    }
}

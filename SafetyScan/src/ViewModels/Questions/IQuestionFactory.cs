using SafetyScan.Models;

namespace SafetyScan.ViewModels.Questions
{
    /// <summary>
    /// In the questions namespace because QuestionFactory, which implements it, imports no other.
    /// </summary>
    public interface IQuestionFactory
    {
        QuestionBase GetQuestionForInspection(Inspection inspection);
    }
}

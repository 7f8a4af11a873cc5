namespace SafetyScan.Models.Enums
{
    /// <summary>
    /// One member per question class; the names are the QuestionTemplatesDictionary keys and the
    /// numbers are what the service sends and receives.
    /// </summary>
    public enum QuestionType
    {
        YesNo = 1,
        Text = 2,
        Date = 3,
        Numeric = 4,
        MultipleChoice = 5,
        Condition = 6
    }
}

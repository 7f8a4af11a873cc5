/*
 * Holds one question and response of a stored inspection, with every field, the date and the flags
 * included, as a string.
 */
namespace SafetyScan.Models
{
    public class InspectionDetail
    {
        public string Checklist { get; set; }
        public string InspectionDate { get; set; }
        public string Inspector { get; set; }
        public string Question { get; set; }
        public string Response { get; set; }
        public string Monitor { get; set; }
        public string CorrectedImmediately { get; set; }
        public string Failed { get; set; }
    }
}

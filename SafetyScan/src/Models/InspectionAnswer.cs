/*
 * Holds one answer row in flat string and id form. Its names differ from Inspection's
 * (MonitorItem, ImmediatelyCorrected, Fail, CheckListItemDetailId), so copying values over from an
 * Inspection has to map each of them.
 */
namespace SafetyScan.Models
{
    /// <summary>
    /// One answer row as SaveInspection sends it.
    /// </summary>
    public class InspectionAnswer
    {
        public string QuestionTypeId { get; set; }
        public string InspectionItemId { get; set; }
        public int CheckListItemId { get; set; }
        public int CheckListItemDetailId { get; set; }
        public string ItemOptionValue { get; set; }
        public string ItemValue { get; set; }
        public string MonitorItem { get; set; }
        public string ImmediatelyCorrected { get; set; }
        public string Notes { get; set; }
        public string Fail { get; set; }
    }
}

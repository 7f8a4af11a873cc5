/*
 * One row per inspection of an asset, as GetInspectionHistory returns it; only the id is numeric.
 */
namespace SafetyScan.Models
{
    public class InspectionHistory
    {
        public int InspectionId { get; set; }
        public string InspectionDate { get; set; }
        public string Inspector { get; set; }
        public string Monitor { get; set; }
        public string Failed { get; set; }
    }
}

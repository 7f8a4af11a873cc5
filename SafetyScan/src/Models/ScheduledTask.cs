/*
 * Holds one scheduled task as strings only: the asset's type and tag, the frequency and status
 * names, the due date and the location parts.
 */
namespace SafetyScan.Models
{
    public class ScheduledTask
    {
        public string AssetTypeDescription { get; set; }
        public string AssetTagId { get; set; }
        public string TaskFrequencyName { get; set; }
        public string StatusName { get; set; }
        public string DueDate { get; set; }
        public string LocationDescription { get; set; }
        public string BuildingName { get; set; }
        public string FloorName { get; set; }
        public string AreaName { get; set; }
    }
}

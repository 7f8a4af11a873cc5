/*
 * Holds one asset's entry on a route: its location, status text and last inspection as strings,
 * with IsCompleted as the only boolean.
 */
namespace SafetyScan.Models
{
    public class RouteScheduleInspection
    {
        public string AssetTagId { get; set; }
        public string AssetName { get; set; }
        public bool IsCompleted { get; set; }
        public string LocationDescription { get; set; }
        public string BuildingName { get; set; }
        public string FloorName { get; set; }
        public string AreaName { get; set; }
        public string Status { get; set; }
        public string LastInspection { get; set; }
    }
}

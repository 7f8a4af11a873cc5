/*
 * Holds one asset as plain settable properties with no logic; IRestService.GetAsset returns it and
 * SaveAsset sends it back. Each linked entry (type, location, building, floor, area, zone,
 * category, division) is carried twice, as an int id and as its text.
 */
namespace SafetyScan.Models
{
    public class Asset
    {
        public int AssetId { get; set; }
        public string Name { get; set; }
        public string TagId { get; set; }
        public string SerialNumber { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Vendor { get; set; }
        public string Size { get; set; }
        public int AssetTypeId { get; set; }
        public string AssetTypeDescription { get; set; }
        public int LocationId { get; set; }
        public string LocationDescription { get; set; }
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public int FloorId { get; set; }
        public string FloorName { get; set; }
        public int AreaId { get; set; }
        public string AreaName { get; set; }
        public int ZoneId { get; set; }
        public string ZoneDescription { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public int DivisionId { get; set; }
        public string DivisionDescription { get; set; }
        /// <summary>
        /// Condition is an int code with ConditionName as its text, while AssetStatus is a string
        /// code beside AssetStatusName.
        /// </summary>
        public int Condition { get; set; }
        public string ConditionName { get; set; }
        public string AssetStatus { get; set; }
        public string AssetStatusName { get; set; }
        /// <summary>
        /// The coordinates are doubles, and nothing here checks their range.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// The flags and MaintenanceDate are plain strings; no format is enforced here.
        /// </summary>
        public string MonitorFlag { get; set; }
        public string FailedFlag { get; set; }
        public string MaintenanceDate { get; set; }
        public string MaintenanceName { get; set; }
        public string PictureFileName { get; set; }
    }
}

namespace SafetyScan.Models
{
    /// <summary>
    /// A photo of an inspection item. File is the address the service hands out; PhotoBytes and
    /// ShouldDelete are kept in memory until the item is saved.
    /// </summary>
    public class Photo
    {
        public int InspectionItemPicId { get; set; }
        public string File { get; set; }
        public string Description { get; set; }
        public byte[] PhotoBytes { get; set; }
        public bool ShouldDelete { get; set; }
    }
}

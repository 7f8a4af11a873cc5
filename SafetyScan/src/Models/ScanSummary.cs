/*
 * Scan counts for three periods, as GetScanSummary returns them.
 */
namespace SafetyScan.Models
{
    public class ScanSummary
    {
        public int Today { get; set; }
        public int Week { get; set; }
        public int Month { get; set; }
    }
}

/*
 * Holds one route schedule. Its date window is made of DateTime values, unlike the string dates in
 * the other models, and it counts the assets to inspect and those already inspected.
 */
using System;

namespace SafetyScan.Models
{
    public class RouteSchedule
    {
        public int RouteScheduleId { get; set; }
        public string RouteScheduleDescription { get; set; }
        public string RouteFrequency { get; set; }
        public DateTime RouteStartDate { get; set; }
        public DateTime RouteEndDate { get; set; }
        public int TotalAssetsToInspect { get; set; }
        public int TotalAssetsInspected { get; set; }
        public string Status { get; set; }
    }
}

namespace SafetyScan.Models
{
    /// <summary>
    /// One menu entry; also the row type of the local menu table.
    /// </summary>
    public class MenuItem
    {
        public string Action { get; set; }
    }
}

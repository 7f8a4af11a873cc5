// Stand-in for the maker's Sri.Xamarin library: the item models its controls and providers use.
using Sri.Xamarin.Models.Enums;

namespace Sri.Xamarin.Models
{
    /// <summary>
    /// One choice of a DropDownList.
    /// </summary>
    public class DropDownListItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// One choice of a RadioButtonList.
    /// </summary>
    public class RadioButtonListItem
    {
        public string Value { get; set; }
        public string Label { get; set; }
        public RadioButtonColor Color { get; set; }
    }

    /// <summary>
    /// A position, as the GeoLocation control reads and sets it.
    /// </summary>
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// One safety document; the web service sends the fields DocId, DocName and DocUrl.
    /// </summary>
    public class SafetyDocItem
    {
        public string DocId { get; set; }
        public string DocName { get; set; }
        public string DocUrl { get; set; }
    }
}

namespace Sri.Xamarin.Models.Enums
{
    public enum CheckboxColor { None, Green, Red, Gray, Yellow, Checked, Unchecked }

    public enum RadioButtonColor { Green, Blue }
}

// Stand-in for the maker's Sri.Xamarin library: the string extension that strips the ASMX XML around a JSON reply.
using System.Net;
using System.Text.RegularExpressions;

namespace Sri.Xamarin.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes the XML declaration and elements around the text and unescapes what is left,
        /// e.g. &lt;string xmlns="..."&gt;[{&amp;quot;a&amp;quot;:1}]&lt;/string&gt; gives [{"a":1}].
        /// </summary>
        public static string RemoveXmlElements(this string text) =>
            WebUtility.HtmlDecode(Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty)).Trim();
    }
}

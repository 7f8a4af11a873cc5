// Stand-in for the maker's Sri.Xamarin library: the safety documents loaded from the ASMX web service.
using System.Collections.Generic;
using System.Threading.Tasks;
using Sri.Xamarin.Services;

namespace Sri.Xamarin.Models
{
    /// <summary>
    /// Posts the parameters form-encoded to the url; the reply is a JSON array of SafetyDocItem
    /// objects (DocId, DocName, DocUrl).
    /// </summary>
    public class WebServiceSafetyDocItemProvider
    {
        readonly string _Url;
        readonly Dictionary<string, string> _Parameters;

        public WebServiceSafetyDocItemProvider(string url, Dictionary<string, string> parameters)
        {
            _Url = url;
            _Parameters = parameters;
        }

        public async Task<List<SafetyDocItem>> GetAll() =>
            (await WebServiceClient.PostForArrayAsync(null, _Url, _Parameters)).ToObject<List<SafetyDocItem>>();
    }
}

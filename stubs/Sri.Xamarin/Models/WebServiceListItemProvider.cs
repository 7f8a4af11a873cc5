// Stand-in for the maker's Sri.Xamarin library: list items loaded from the ASMX web service.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sri.Xamarin.Extensions;

namespace Sri.Xamarin.Models
{
    public interface IListItemProvider
    {
        /// <summary>
        /// The form fields posted with each GetAll.
        /// </summary>
        Dictionary<string, string> Parameters { get; }

        Task<List<DropDownListItem>> GetAll();
    }

    /// <summary>
    /// Posts Parameters form-encoded to the url and maps each object of the JSON array in the reply
    /// to a DropDownListItem, taking Value from valueField and Text from textField.
    /// </summary>
    public class WebServiceListItemProvider : IListItemProvider
    {
        readonly string _Url;
        readonly string _ValueField;
        readonly string _TextField;
        readonly HttpClient _HttpClient;

        public WebServiceListItemProvider(string url, Dictionary<string, string> parameters, string valueField, string textField, HttpClient httpClient = null)
        {
            _Url = url;
            Parameters = parameters;
            _ValueField = valueField;
            _TextField = textField;
            _HttpClient = httpClient;
        }

        public Dictionary<string, string> Parameters { get; }

        public async Task<List<DropDownListItem>> GetAll()
        {
            var items = await WebServiceClient.PostForArrayAsync(_HttpClient, _Url, Parameters);
            return items.Select(x => new DropDownListItem { Value = x[_ValueField]?.ToString(), Text = x[_TextField]?.ToString() }).ToList();
        }
    }

    internal static class WebServiceClient
    {
        static readonly HttpClient _SharedClient = new HttpClient();

        /// <summary>
        /// An unsuccessful reply gives an empty array.
        /// </summary>
        public static async Task<JArray> PostForArrayAsync(HttpClient httpClient, string url, Dictionary<string, string> parameters)
        {
            var response = await (httpClient ?? _SharedClient).PostAsync(url, new FormUrlEncodedContent(parameters));
            if (!response.IsSuccessStatusCode) return new JArray();
            return JArray.Parse((await response.Content.ReadAsStringAsync()).RemoveXmlElements());
        }
    }
}

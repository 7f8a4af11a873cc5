// Stand-in for the vendor's web service data: the in-memory store loaded from seed.json, sessions and files.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SafetyScanServer;

public class Store
{
    public readonly JsonObject Root;
    public readonly Dictionary<string, JsonObject> Sessions = new();
    public readonly Dictionary<string, JsonObject> Codes = new();
    public readonly Dictionary<string, byte[]> Files = new();
    int _NextId = 1000;

    public Store(string seedPath)
    {
        Root = JsonNode.Parse(File.ReadAllText(seedPath), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
        foreach (var f in Root["files"].AsObject())
            Files[f.Key] = Convert.FromBase64String(f.Value.ToString());
        // The seed gives dates as days before or after today (DaysAgo, _Start, _End, _Due), so they stay current.
        foreach (var i in List("inspections"))
            i["Date"] = DateTime.Now.AddDays(-(int)i["DaysAgo"]).ToString("s");
    }

    public static DateTime Day(int offset) => DateTime.Today.AddDays(offset);

    public int NextId() => ++_NextId;

    public IEnumerable<JsonObject> List(string name) => Root[name].AsArray().Select(x => x.AsObject());

    public JsonObject Find(string list, string key, object value) =>
        List(list).FirstOrDefault(x => S(x, key) == value?.ToString());

    public string NewSession(JsonObject user)
    {
        var token = Guid.NewGuid().ToString("N");
        Sessions[token] = user;
        return token;
    }

    public static string S(JsonNode node, string key) => node?[key]?.ToString() ?? "";

    /// <summary>Copy of a seed record without its server-only ("_") fields.</summary>
    public static JsonObject Public(JsonObject o) =>
        new(o.Where(p => !p.Key.StartsWith('_')).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));
}

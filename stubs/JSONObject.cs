// Stand-in for the JSONObject parser: the members that the game reads, parsed with
// System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();
    public float n;
    public bool b;
    public string str;
    public bool IsNumber { get; }
    public bool IsBool { get; }

    public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

    JSONObject(JsonElement element)
    {
        IsNumber = element.ValueKind == JsonValueKind.Number;
        IsBool = element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False;
        if (IsNumber) n = element.GetSingle();
        if (IsBool) b = element.GetBoolean();
        if (element.ValueKind == JsonValueKind.String) str = element.GetString();
        // Only objects fill keys and list here, while JSONObject also lists an array's elements.
        if (element.ValueKind == JsonValueKind.Object)
            foreach (JsonProperty property in element.EnumerateObject())
            {
                keys.Add(property.Name);
                list.Add(new JSONObject(property.Value));
            }
    }
}

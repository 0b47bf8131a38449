// Stand-in for JSONObject (Defective Studios JSON library): a tree of JSON values; the parsing is System.Text.Json's.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public List<JSONObject> list;  // array items, or object values (in key order); null for other values
    public List<string> keys;      // object keys; null for other values
    public string str;             // the text of a string value; null for other values
    public bool b;                 // true for the literal true
    double n;                      // the value of a number

    public float f { get { return (float)n; } }

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        using (var doc = JsonDocument.Parse(str, options)) Fill(doc.RootElement);
    }

    JSONObject(JsonElement e) { Fill(e); }

    void Fill(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                list = new List<JSONObject>();
                keys = new List<string>();
                foreach (var p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.Array:
                list = new List<JSONObject>();
                foreach (var item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String: str = e.GetString(); break;
            case JsonValueKind.Number: n = e.GetDouble(); break;
            case JsonValueKind.True: b = true; break;
        }
    }

    // the value of the first field with that key; null when there is none (or this is not an object)
    public JSONObject this[string index]
    {
        get
        {
            int i = keys == null ? -1 : keys.IndexOf(index);
            return i < 0 ? null : list[i];
        }
    }
}

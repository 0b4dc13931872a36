// Json stand-in for the small JSON reader the cross-promo plug-in calls: parsing is handed on to
// System.Text.Json and the result is given as plain objects.
using System.Collections.Generic;
using System.Text.Json;

public static class Json
{
    /// <summary>
    /// Gives List&lt;object&gt;, Dictionary&lt;string, object&gt;, string, long (integers) or double,
    /// bool, or null. Malformed text gives null.
    /// </summary>
    public static object Deserialize(string json)
    {
        if (json == null)
            return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Convert(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(Convert(item));
                return list;
            case JsonValueKind.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject())
                    dict[p.Name] = Convert(p.Value);
                return dict;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                if (e.TryGetInt64(out long l))
                    return l;
                if (e.TryGetDouble(out double d))
                    return d;
                return null;
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}

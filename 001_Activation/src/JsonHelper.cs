using Newtonsoft.Json;

/// <summary>
/// JSON text of the program's objects, through Json.NET.
/// </summary>
internal static class JsonHelper
{
    public static string Serialize(object value, bool indented)
    {
        return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
    }

    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}

using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// Indents a JSON string for files people read (IntroCameraDatas writes its camera data with it).
/// </summary>
public static class JsonFormatter
{
    public static string PrettyPrint(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                doc.WriteTo(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
